/*
 * Gathers small enums for campaigns, difficulty, multiplayer, messages, input, UI and popups, plus
 * two listener interfaces and a screen-size delegate. Most members are numbered by position from
 * 0, so their order is their value. DialogButton is the one flag set, and MsgType starts at 1.
 */
using System;
using UnityEngine;

public enum ArtifactPanelView
{
	Default,
	InventoryBig,
	InventorySmall,
}

public enum Campaign
{
	None,
	HumanCampaign,
	NatureCampaign,
	AliensCampaign,
	DemoCampaign,
	Elfcamp,
}

public enum CampaignGroup
{
	None,
	SteamDefense,
	Demo,
}

public enum DefeatMode
{
	None,
	Resurrect,
	HeroDeath,
	Restart,
}

[Flags]
public enum DialogButton
{
	/// <summary>
	/// Buttons combine as bits, so Yes | No is 3, and None (0) holds no button.
	/// </summary>
	None = 0,
	Yes = 1,
	No = 2,
	Next = 4,
	Close = 8,
}

public enum DifficultyLevel
{
	None,
	Easy,
	Normal,
	Hard,
	Insane,
	Auto,
}

public enum DifficultySetting
{
	FirstWaveDelay,
	DelayBetweenWaves,
	InitialResources,
	HeroDefaultSpellDelay,
}

public enum DuelStatus
{
	None,
	UnseenInvite,
	Waiting,
	ReadyGame,
	Started,
	Denied,
	Finished,
	Canceled,
}

public enum ErrorKind
{
	None,
	Debug,
	Warning,
	Error,
	Fatal,
}

public enum FinishState
{
	None,
	Win,
	Disconnected,
	Lose,
}

public enum GameDimenstion
{
	/// <summary>
	/// The leading underscore is needed because a C# identifier cannot begin with a digit.
	/// </summary>
	_2D,
	_3D,
}

public enum GameState
{
	None,
	Waiting,
	Connected,
	Stopping,
}

public enum GameType
{
	None,
	Dev,
	Skirmish,
	Campaign,
	Network,
	AfterNetwork,
}

public enum GraphDirection
{
	Left,
	Right,
}

public interface IBuildingSpawnListener
{
	void OnUpgradeFinish();

	void OnUpgradeStart();

	void OnBuildingReady();
}

internal interface IScreenParamsListener
{
	void OnFullscreenChanged(bool fullscreen);

	void OnScreenSizeChanged();
}

/// <summary>
/// Receives the new screen size as a Vector2 together with whether the screen is fullscreen.
/// </summary>
public delegate void OnScreenSizeChange(Vector2 newScreenSize, bool isFullscreen);

public enum KindKind
{
	None,
	Monster,
	Spell,
	Building,
	Artifact,
}

public enum Language
{
	None,
	All,
	English,
	Russian,
	Chinese,
	Latvian,
	Spanish,
	Japanese,
	Korean,
}

/// <summary>
/// There is no None member: Bronze is 0, so a default League reads as Bronze.
/// </summary>
public enum League
{
	Bronze,
	Silver,
	Gold,
	Platinum,
	Diamond,
	Expert,
}

public enum LevelKind
{
	None,
	Campaign,
	Endless,
}

public enum MMode
{
	AddAll,
	AddMax,
	AddMin,
	SelectMax,
	SelectMin,
	MultiplyAll,
	MultiplyMax,
	MultiplyMin,
}

public enum MessageKind
{
	Centred,
	SubCentred,
	Tool,
}

public enum MsgType
{
	/// <summary>
	/// Msg is set to 1, so the following members run from Join at 2 to Text at 10. No member has
	/// the value 0, so a default MsgType matches none of them.
	/// </summary>
	Msg = 1,
	Join,
	MGame,
	GArt,
	LWin,
	CDone,
	UUnlock,
	SUnlock,
	BUnlock,
	Text,
}

public enum MultiplayerGameType
{
	None,
	Ranked,
	Unranked,
	Coop,
	Duel,
}

public enum MultiplayerKind
{
	None,
	Skirmish,
	Deathmatch,
	Cooperative,
	QuickPlay,
	DuelHuman,
	DuelNature,
}

public enum MusicTrackKind
{
	None,
	Human,
	Nature,
	Aliens,
	Winner,
	Loser,
	UpgradeScreen,
	HumanSmallest,
	HumanMedium,
	Initial,
	LevelUp,
	Human2,
	Versus,
	Starring,
}

public enum NodeAccess
{
	/// <summary>
	/// All is 0 and None is 2, so a default NodeAccess is All, not None.
	/// </summary>
	All,
	OnlyMobs,
	None,
}

public enum NodeKind
{
	Waypoint,
	Camera,
	Other,
}

public enum PopupEventType
{
	NewUnitsAvailableForUnlock,
	NewSpellsAvailableForUnlock,
	NewBuildingsAvailableForUnlock,
	NewUnitsUnlocked,
	NewSpellsUnlocked,
	NewBuildingsUnlocked,
	UpgradedUnits,
	UpgradedSpells,
	UpgradedBuildings,
	NewArtifactsFound,
	BrokenArtifacts,
	MissingAny,
	MissingAll,
	BuildingsKilled,
	BuildingsLost,
	UnitsKilled,
	UnitsLost,
}

public enum RandomType
{
	None,
	Integer,
	Float,
	Weight,
}

public enum RangeKind
{
	Border,
	Center,
}

public enum RequirementType
{
	Building,
	Spell,
	Monster,
	Any,
}

public enum StatisticsFinishState
{
	PreLose,
	WinCampaign,
	WinSkirmish,
	LoseCampaign,
	WinOrLoseSkirmish,
}

public enum SwitchDirection
{
	Up,
	Down,
}

public enum TouchInputKind
{
	None,
	AbsolutePosition,
	GraphPosition,
	Attackable,
	Slot,
}

public enum TouchType
{
	Finger,
	MouseLeft,
	MouseRight,
}

public enum TouchUsage
{
	Free,
	Scroll,
	MinimapScroll,
	HeroMove,
	HeroMoveByJoystick,
	HeroShoot,
	CustomTouch,
	Spell,
	SignSwitch,
	TwoFingerScroll,
	GUI,
}

public enum UIStatus
{
	/// <summary>
	/// Null is the zero value and so the default status.
	/// </summary>
	Null,
	Normal,
	WaitForSpellTarget,
	BuildingMode,
	RemovedGameGui,
	Popup,
}

public enum VersusImageKind
{
	Small,
	Big,
	Max,
}

public enum VolumeKind
{
	_3D,
	_2DTwoSided,
	_2DOneSided,
}

public enum WidgetState
{
	Normal,
	Hover,
	Pressed,
	Disabled,
	Active,
	Passive,
}
