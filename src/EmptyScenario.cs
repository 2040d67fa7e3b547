/*
 * Starts a scenario that only turns off fog for the local player.
 */
using UnityEngine;

public class EmptyScenario : NativeScenario
{
    public EmptyScenario()
    {
    }
    protected override void StartScenario()
    {
        The.Players.Local.Vision.DisableFog();
    }
}
