/*
 * Runs an unattended match in which the skirmish AI drives both players and the camera follows the
 * local player's hero. StartScenario unlocks everything, gives both sides their default attack,
 * turns fog off and starts hero respawns, and AddMoney then rebalances resources every 5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class BotWars2Scenario : NativeScenario
{
    public override InitialProgress HumanPlayer
    {
        get
        {
            return DevSetup.HumanRace;
        }
    }

    public override InitialProgress ComputerPlayer
    {
        get
        {
            return DevSetup.NatureRace;
        }
    }

    protected override void StartScenario()
    {
        The.Players.Human.UnlockAll();
        The.Players.Computer.UnlockAll();
        The.Players.Human.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Human.Race]);
        The.Players.Computer.ResearchDefaultAttack(DevSetup.InitialSpells[The.Players.Computer.Race]);
        The.Players.Local.Vision.DisableFog();
        The.gameLogic.AddComputerAI(The.Players.Human, new SkirmishConfig() { InitialTier = 4.5f });
        The.gameLogic.AddComputerAI(The.Players.Computer, new SkirmishConfig() { InitialTier = 4.5f });
        The.Players.Human.Control = PlayerControl.Computer;
        StartCoroutine(RespawnHero(The.Players.Human, 0, 1f, false));
        StartCoroutine(RespawnHero(The.Players.Computer, 0, 1f, false));
        The.gameLogic.cameraScroller.FollowHero(The.Players.Local.Hero, 1,2);
        StartCoroutine(AddMoney());
    }

    /// <summary>
    /// Gives each side resources in proportion to the other side's share of total army power,
    /// replacing what it had. For example, with the human side at 300 and the computer at 100, the
    /// human gets about 100/400 of 2000, which truncates to 499, and the computer gets 1499. The
    /// 0.0001 prevents division by zero, and when both armies are 0 each side gets 0.
    /// </summary>
    private IEnumerator AddMoney()
    {
        while (true)
        {
            float humanArmy = The.Players.Human.AverageArmyPower;
            float computerArmy = The.Players.Computer.AverageArmyPower;
            float human = Mathf.Clamp01(computerArmy / (humanArmy + computerArmy+ 0.0001f));
            float computer = Mathf.Clamp01(humanArmy / (humanArmy + computerArmy + 0.0001f));
            The.Players.Human.Resources = new ProtectedResources((int)(2000 * human), (int)(2000 * human));
            The.Players.Computer.Resources = new ProtectedResources((int)(2000 * computer), (int)(2000 * computer));
            The.Players.Human.Main.attackable.AddHP(10000);
            The.Players.Computer.Main.attackable.AddHP(10000);
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Loops forever, adding ten to a local counter each frame.
    /// </summary>
    private IEnumerator Test()
    {
        int x = 0;
        while (true)
        {
            for (int i = 0; i < 10; ++i)
            {
                ++x;
            }
            yield return null;
        }
    }
}
