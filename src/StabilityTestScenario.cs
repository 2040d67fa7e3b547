/*
 * Spawns each eligible monster kind in turn, ten units per kind. AddUnits walks the MonsterKind
 * values, TestUnit spawns ten units one frame apart, and RemoveMobs clears them and resets lastPos
 * before the next kind. Add lines the units up along the edge from Left to Right; at the end a
 * human hero shows "Test passed".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StabilityTestScenario : NativeScenario
{
    /// <summary>
    /// Fractional position along the Left-to-Right edge for the next spawned unit.
    /// </summary>
    float lastPos;

    public StabilityTestScenario()
    {
    }

    protected override void StartScenario()
    {
        The.Players.Local.Vision.DisableFog();  
        StartCoroutine(AddUnits());
    }

    public Texture2D PlayIccon;


    /// <summary>
    /// Skips None, MonsterCount, kinds without a config, and kinds whose race is Effects or Aliens.
    /// </summary>
    private IEnumerator AddUnits()
    {
        foreach (MonsterKind unit in Enum.GetValues(typeof(MonsterKind)))
        {
            if (unit == MonsterKind.None || unit == MonsterKind.MonsterCount)
            {
                continue;
            }
            MonsterConfig config = MonstersSetup.GetMonsterConfig(unit, true);
            if (config == null)
            {
                continue;
            }
            if (config.UnitConfig.Race == Race.Effects || config.UnitConfig.Race == Race.Aliens)
            {
                continue;
            }
            yield return StartCoroutine(TestUnit(unit));
            RemoveMobs();
        }
        Monster hero = SpawnHero(Player.Human, null);
        ShowDialog(new DialogConfig(hero, "Test passed", 10));
    }

    private IEnumerator TestUnit(MonsterKind unit)
    {
        float started = Time.realtimeSinceStartup;
        for (int i = 0; i < 10; ++i)
        {
            Add(unit);
            DisplyaUnitCount(unit.ToString());
            if (i == 0)
            {
                // Logs the real time from the start of the test to the end of the first spawn.
                Debug.Log("TestUnit " + unit + " " + (Time.realtimeSinceStartup - started));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Units whose death is locked are unlocked first, then destroyed.
    /// </summary>
    private void RemoveMobs()
    {
        foreach (Attackable cellDatum in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (cellDatum.monster != null)
            {
                if (cellDatum.monster.IsLocked())
                {
                    cellDatum.monster.UnlockDeath();
                }
                cellDatum.monster.Destroy();
            }
        }
        lastPos = 0;
    }

    private void Add(MonsterKind monsterKind)
    {
        Monster m = Spawn(monsterKind, Player.Computer, The.AllGraph.Left, true, level: 1);
        if (m != null)
        {
            Edge edge = The.AllGraph.Left.GetEdge(The.AllGraph.Right);
            m.graphTraveler.SetGraphPosition(new GraphPosition(edge, The.AllGraph.Left, lastPos));
            // Spaces units 0.6 length units apart as a fraction of the edge: on an edge of length
            // 12 each unit moves 0.05 further, so ten units span 0 to 0.45.
            lastPos += 0.6f / edge.Length;
        }
    }

    private static void DisplyaUnitCount(string s)
    {
        HashSet<MonsterKind> units = new HashSet<MonsterKind>();
        int totalUnits = MonoBehaviour.FindObjectsOfType(typeof(Monster)).Length;
        The.ui.messages.Add(totalUnits + "/" + units.Count + " " + s, MessageKind.SubCentred, "unitCount", 1f, null);
    }
}
