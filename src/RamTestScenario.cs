/*
 * Starts a scenario whose only action turns off fog for the local player.
 */
using UnityEngine;

public class RamTestScenario : NativeScenario
{
    public RamTestScenario()
    {
    }
    protected override void StartScenario()
    {
        The.Players.Local.Vision.DisableFog();  
    }
}
