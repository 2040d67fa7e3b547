/*
 * Starts a test match with fixed human and nature starting progress, centres the locked camera on
 * the Middle node, removes fog for the local player and turns vSync off.
 */
using UnityEngine;

class BatchTestScenario : NativeScenario
{
    public Node EmptyPlace;
    public Node Fog;
    public Node Middle;

    public Node HumanSpawn;
    public Node ComputerSpawn;

    public override InitialProgress HumanPlayer { get { return DevSetup.HumanRace; }}
    public override InitialProgress ComputerPlayer { get { return DevSetup.NatureRace; } }

    protected override void StartScenario()
    {
        LookAt(Middle);
		The.Players.Local.Vision.DisableFog();
		QualitySettings.vSyncCount = 0;
    }

    private void LookAt(Node node)
    {
        The.ui.UnlockCamera();
        The.ui.CameraFollow(node.transform, 100, 2f);
        The.ui.LockCamera();
    }
}
