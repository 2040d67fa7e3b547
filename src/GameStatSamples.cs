/*
 * Defines analytics event payloads, each a GameStat subclass that passes an event name to its base
 * constructor and copies its arguments into public fields. Most enum and Player arguments are
 * stored as their ToString text, while BuildingUpgrade, SpellUpgrade and MonsterUpgrade keep the
 * enum values as they are. GameQuit, GenericEvent and PanelOpened instead call base(0) and then
 * set evnt themselves. PanelOpened is the only type here that overrides url.
 */
using UnityEngine;

/// <summary>
/// Stores the free-form type and details strings unchanged under the "network" event name.
/// </summary>
public class NetworkEvent : GameStat
{
	public string type;
	public string details;
	
	public NetworkEvent(string type, string details) : base("network")
	{
		this.type = type;
		this.details = details;
	}
}



public class ArtifactSell : GameStat
{
	public string art;
	public int level;

	/// <summary>
	/// Stores the artifact kind as its ToString name, so the payload holds text rather than the
	/// enum's numeric value.
	/// </summary>
	public ArtifactSell(ArtifactKind artifactKind, int level): base("artifact_sell")
	{
		this.art = artifactKind.ToString();
        this.level = level;
	}
}

public class ArtifactFailedUpgrade : GameStat
{
	public string art;
	public int artlevel;

	/// <summary>
	/// An artifact was not upgraded
	/// </summary>
	/// <param name="artifactKind">Artifact kind.</param>
	/// <param name="artlevel">level at which it was at first</param>
	public ArtifactFailedUpgrade(ArtifactKind artifactKind, int artlevel) : base("artifact_failed")
	{
		this.art = artifactKind.ToString();
		this.artlevel = artlevel;
	}
}


/// <summary>
/// Has the same fields as ArtifactFailedUpgrade, so readers of the payload can tell success from
/// failure only by the event name, "artifact_upgrade" versus "artifact_failed".
/// </summary>
public class ArtifactUpgrade : GameStat
{
	public string art;
	public int artlevel;

	/// <summary>
	/// An artifact was upgraded
	/// </summary>
	/// <param name="artifactKind">Artifact kind.</param>
	/// <param name="artlevel">Artlevel.</param>
	public ArtifactUpgrade(ArtifactKind artifactKind, int artlevel) : base("artifact_upgrade")
	{
		this.art = artifactKind.ToString();
		this.artlevel = artlevel;
	}
}

public class HackingAttempt : GameStat
{
	public string hackedElement;
	public HackingAttempt(string hackedElement) : base("hacking_attempt")
	{
		this.hackedElement = hackedElement;
	}
}

/// <summary>
/// A building was upgraded.
/// </summary>
public class BuildingUpgrade : GameStat
{
	/// <summary>
	/// Unlike the artifact events, the BuildingKind enum is kept as it is rather than converted to
	/// a string.
	/// </summary>
	public BuildingKind building;
	public int newBuildingLevel;

	public BuildingUpgrade(BuildingKind buildingKind, int newBuildingLevel) : base("building_upgrade")
	{
		this.building = buildingKind;
		this.newBuildingLevel = newBuildingLevel;
	}
}

/// <summary>
/// Spell Upgrade
/// </summary>
public class SpellUpgrade : GameStat
{
    public SpellKind spellKind;
    public int newSpellLevel;
    
    public SpellUpgrade(SpellKind spellKind, int newSpellLevel) : base("spell_upgrade")
    {
        this.spellKind = spellKind;
        this.newSpellLevel = newSpellLevel;
    }
}

/// <summary>
/// Monster Upgrade
/// </summary>
public class MonsterUpgrade : GameStat
{
	public MonsterKind kind;
	public int newMonsterLevel;

	public MonsterUpgrade(MonsterKind kind, int newMonsterLevel): base("monster_upgrade")
	{
		this.kind = kind;
		this.newMonsterLevel = newMonsterLevel;
	}
}

/// <summary>
/// GameEnd.
/// </summary>
public class GameQuit : GameStat
{
	public string token;
	public string localSaveHash;
	public string remoteSaveHash;
	public int diamonds;

	public string id;
	public string processor;
	public string device;
	public string gpu;



	/// <summary>
	/// Only token is set here. The hash, diamonds and device fields keep their defaults (null or 0)
	/// unless they are assigned after construction.
	/// </summary>
	public GameQuit(string token) : base(0)
	{
		this.evnt = "game_quit";
		this.token = token;

	}
}



/// <summary>
/// HERO
/// </summary>
public class HeroLevelUp : GameStat
{
	/// <summary>
	/// The skill which was upgraded.
	/// </summary>
	public SkillKind skillSelected;
	/// <summary>
	/// The selected skill level.
	/// </summary>
	public int skillLevel;
	/// <summary>
	/// The new hero level.
	/// </summary>
	public int newHeroLevel;

	/// <summary>
	/// The two int parameters are easy to swap: level goes to skillLevel and heroLevel goes to
	/// newHeroLevel.
	/// </summary>
	public HeroLevelUp(SkillKind skill, int level, int heroLevel) : base("levelup")
	{
		this.skillSelected = skill;
		this.skillLevel = level;
		this.newHeroLevel = heroLevel;
	}
}

public class HeroLevelReceived : GameStat
{
	/// <summary>
	/// The new hero level.
	/// </summary>
	public int newHeroLevel;

	/// <summary>
	/// Uses "hero_levelup", which is distinct from the "levelup" name of HeroLevelUp, so the two
	/// events stay apart.
	/// </summary>
	public HeroLevelReceived(int heroLevel) : base("hero_levelup")
	{
		this.newHeroLevel = heroLevel;
	}
}


/// <summary>
/// Called by contacting support
/// </summary>
public class SupportEvent : GameStat
{
	public string message;

	public SupportEvent(string message) : base("support")
	{
		this.message = message;
	}
}


public class GenericEvent: GameStat {
	/// <summary>
	/// The caller's string becomes the event name as given, with no other fields, so a null or
	/// empty string is passed through as it is.
	/// </summary>
	public GenericEvent(string s) : base(0)
	{
        evnt = s;
	}

}


class LevelFinish : GameStat
{
	public string finishState;
	public string difficulty;
	public float timeSpent;

	/// <summary>
	/// Both enums are stored by name, for example a FinishState value becomes its identifier text.
	/// timespent is kept as a float, unchanged.
	/// </summary>
	public LevelFinish(DifficultyLevel difficultyLevel, FinishState isWinner, float timespent) : base("level_finish")
	{
		this.difficulty = difficultyLevel.ToString();
		this.finishState = isWinner.ToString();
		this.timeSpent = timespent;
	}
}

/// <summary>
/// Something was resarched.
/// </summary>
public class Research : GameStat
{
	/// <summary>
	/// What was researched.
	/// </summary>
	public string whatResearched;
	public string player;

	public Research(string whatResearched, Player player): base("research")
	{
		this.whatResearched = whatResearched;
		// The player is stored as the text from its ToString, not as the object.
		this.player = player.ToString();
	}
}


public class BuildingBuilt : GameStat
{
	/// <summary>
	/// What was build.
	/// </summary>
	public string building;
	public int level;
	public float x;
	public string player;
	
	/// <summary>
	/// All four values are stored as given, with player converted to text through ToString.
	/// </summary>
	public BuildingBuilt(string building, int level, float x, Player player): base("building_built")
	{
		this.building = building;
		this.level = level;
		this.x = x;
		this.player = player.ToString();
	}
}


public class SpellCast : GameStat
{
	public string spellName;
	public string player;
	
	public SpellCast(string spellName, Player player): base("spell_cast")
	{
		this.spellName = spellName;
		this.player = player.ToString();
	}
}


public class UnitBuiltStat : GameStat
{
	public string unitName;
	public string player;

	public UnitBuiltStat(string unitName, Player player): base("unit_build")
	{
		this.unitName = unitName;
        this.player = player.ToString();
	}
}


public class PanelOpened : GameStat
{
	public string panel;
	public PanelOpened(string panel): base(0)
	{
		evnt = "panel_opened";
		this.panel = panel;
	}

	/// <summary>
	/// Reads GlobalSetup.StatisticsPath on every get, so it returns the current setting rather than
	/// one fixed when the event was built.
	/// </summary>
	override public string url
	{
		get  { return GlobalSetup.StatisticsPath; }
	}

}


public class MainMenuLoading : GameStat
{
	public MainMenuLoading()
		: base ("loading")
	{

	}
}
