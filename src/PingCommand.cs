/*
 * Base for commands whose DoCommand does nothing unless a subclass overrides it.
 */
using UnityEngine;

public abstract class PingCommand
{
    protected PingCommand()
    {
    }

    public virtual void DoCommand() {}
}
