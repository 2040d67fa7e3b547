/*
 * Declares build configuration enums: combinable BuildFlags, platform target numbers, and the
 * bundle and content-pack choices. BuildFlags gives each option its own power of two, so Demo |
 * Cheats is 9, and a single flag is tested with a bitwise AND.
 */
using System;

[Flags]
public enum BuildFlags
{
	None = 0,
	Demo = 1,
	Minimal = 2,
	HideComix = 4,
	Cheats = 8,
	ShowLogo = 16,
	HideStarring = 32,
	ResourcesBase = 64,
	Monsters2D = 128,
	Monsters3D = 256,
	ChinaServer = 512,
}

public enum BuildTargetGroupDaldeRio
{
	Unknown = 0,
	Standalone = 1,
	WebPlayer = 2,
	Wii = 3,
	iPhone = 4,
	PS3 = 5,
	XBOX360 = 6,
	Android = 7,
	GLESEmu = 9,
	[Obsolete("Depricated")]
	NaCl = 11,
	[Obsolete("Depricated")]
	FlashPlayer = 12,
	Metro = 14,
	WP8 = 15,
	BlackBeryy = 16,
	Tizen = 17,
}

public enum BundlesKind
{
	BundlesEnabled,
	BundlesDisabled,
}

public enum Pack
{
	None,
	Instant,
	FilesTxt,
	ResourceLoadStub,
	MainMenu,
	MainMenuAdditive,
	level01comix,
	level01,
	level02,
	UpgradeScreen,
	level03,
	level04comix,
	level04,
	HumanCampaign,
	Network,
	NatureCampaign,
	DemoCampaign,
}
