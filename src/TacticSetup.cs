/*
 * Static tables that give a float value to selected monster kinds, one table for anti-air kinds
 * and one for support kinds. A kind that is missing has no entry, so lookups need TryGetValue.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TacticSetup {

    public static Dictionary<MonsterKind, float> AntiAirUnits = new Dictionary<MonsterKind, float> {
        { MonsterKind.RevoGirl, 150f },
        { MonsterKind.SteamoCopter, 750f },
        { MonsterKind.Airship, 3000f },
        { MonsterKind.ElfArcher, 150f },
        { MonsterKind.Eagle, 750f },
        { MonsterKind.Dragon, 2500f },
    };

    public static Dictionary<MonsterKind, float> SupportUnits = new Dictionary<MonsterKind, float> {
        { MonsterKind.Cannon, 4500f },
        { MonsterKind.Druid, 3000f },
    };
}
