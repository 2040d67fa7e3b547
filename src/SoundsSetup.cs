/*
 * Sets up the advisor announcement sound pools for each race, with one pool per game event.
 * SoundsSetup keeps a list of these per-race configs. SetLanguages passes the same language list
 * to every pool of one race.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class RacePrefabConfig {

    public Race race;

    public SoundPool ConstructionComplete;

    public SoundPool UpgradeComplete;

    public SoundPool BuildingDestroyed;

    public SoundPool  CrystalDepleted;

    public SoundPool WoodDepleted;

    public SoundPool UnderAttack;

    public SoundPool ResearchComplete;

    /// <summary>
    /// The pools are set in declaration order. If one pool is unassigned, the call throws there and
    /// the pools after it keep their old language setting.
    /// </summary>
    public void SetLanguages(List<Language> languages) {
        ConstructionComplete. SetLanguages(languages);
        UpgradeComplete.      SetLanguages(languages);
        BuildingDestroyed.    SetLanguages(languages);
        CrystalDepleted.      SetLanguages(languages);
        WoodDepleted.         SetLanguages(languages);
        UnderAttack.          SetLanguages(languages);
        ResearchComplete.     SetLanguages(languages);
    }
}

public class SoundsSetup : MonoBehaviour
{
    public List<RacePrefabConfig> Advisor;
}
