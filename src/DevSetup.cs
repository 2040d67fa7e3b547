using System.Collections.Generic;

/// <summary>
/// The sides of the developer scenes (benchmark, bot wars, test levels): a human and a nature side
/// with every unit and default attack of their race at level 1, and their buildings up to their top
/// level (the main building's levels are the tiers).
/// </summary>
public static class DevSetup
{
    public static InitialProgress HumanRace = MakeRace(Race.Human);
    public static InitialProgress NatureRace = MakeRace(Race.Nature);

    public static InitialProgress HumanPlayer = HumanRace;
    public static InitialProgress ComputerPlayer = NatureRace;

    public static DifficultyLevel DifficultyLevel = DifficultyLevel.Normal;

    public static GameResources InitialResources = new GameResources(1000, 500);

    public static Dictionary<Race, List<SpellKind>> InitialSpells = MultiplayerSetup.InitialSpells;

    /// <summary>
    /// Both sides get everything of their race and research their default attack.
    /// </summary>
    public static void AutoResearch() {
        foreach (var player in new[] { The.Players.Human, The.Players.Computer }) {
            if (player == null) continue;
            player.UnlockAll();
            List<SpellKind> spells;
            if (InitialSpells.TryGetValue(player.Race, out spells)) {
                player.ResearchDefaultAttack(spells);
            }
        }
    }

    private static InitialProgress MakeRace(Race race) {
        var hero = MultiplayerSetup.HeroMonster[race];
        var progress = new SessionProgress();
        progress.HeroLevel.Add(hero, 1);
        progress.MonsterLevel.Add(hero, 1);
        foreach (var monster in TiersSetup.GetMonsters(race, int.MaxValue)) {
            progress.MonsterLevel.Add(monster, 1);
        }
        foreach (var building in BuildingsSetup.GetBuildingKinds(race)) {
            progress.BuildingLevel.Add(building, BuildingsSetup.GetMaxLevel(building));
        }
        foreach (var spell in MultiplayerSetup.InitialSpells[race]) {
            progress.HeroSpellLevel.Add(spell, 1);
        }
        return new InitialProgress { Race = race, HeroMonster = hero, SessionProgress = progress };
    }
}
