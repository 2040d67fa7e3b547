using System.Collections.Generic;

/// <summary>
/// The waves of one level (WavesSetup), run by GameLogic's wave runner once the level starts:
/// timed waves and spells, waves and spells triggered by the computer's main building losing HP,
/// and waves and spells triggered each time a computer or human building is destroyed.
/// </summary>
public class WaveConfig
{
    public string LevelName;
    public List<Wave> Waves = new List<Wave>();
    public List<SpellWaveConfig> Spells = new List<SpellWaveConfig>();
    public List<ComputerMainTriggerWave> ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>();
    public List<ComputerMainTriggerSpells> ComputerMainTriggerSpells = new List<ComputerMainTriggerSpells>();
    public List<ComputerBuildingTriggerWave> ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>();
    public List<ComputerBuildingTriggerSpells> ComputerBuildingTriggerSpells = new List<ComputerBuildingTriggerSpells>();
    public List<HumanBuildingTriggerWave> HumanBuildingTriggerWaves = new List<HumanBuildingTriggerWave>();
    public List<HumanBuildingTriggerSpells> HumanBuildingTriggerSpells = new List<HumanBuildingTriggerSpells>();
}
