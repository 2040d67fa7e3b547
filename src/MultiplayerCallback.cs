/*
 * Declares the hooks that subclasses implement for registering as game server or client,
 * cancelling, ending, and timing out.
 */
using UnityEngine;

public abstract class MultiplayerCallback : Script
{
	public abstract void OnRegisterGameServerMode(string gameId);
	public abstract void OnRegisterConnectedClientMode(string gameId);
	public abstract void OnMultiplayerCancel();
    public abstract void OnMultiplayerEnded();
    public abstract bool OnTimeoutCallback();
}
