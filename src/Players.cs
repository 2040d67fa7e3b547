/*
 * Builds and holds the players of a match, keyed by Player side, with a shortcut field for each
 * side and for the locally controlled player. DetectGameType works out the game type from the
 * loaded scene when none is set yet, then builds the roster with CreateSkirmishPlayers or
 * CreatePlayers; for network games it builds nothing, and CreateNetworkPlayers builds that roster
 * instead. Each build path makes a human-side PlayerClass and an opposing one, sets each as the
 * other's Enemy, and registers them through AddPlayer. It then calls FillEnemies on every
 * registered player, so every side must be added before that loop runs. Clear empties the roster
 * before the next build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Players
{
	/// <summary>
	/// AddPlayer sets these. Player.AgainstAll has no field here and can only be reached through
	/// the dictionary.
	/// </summary>
	internal PlayerClass Local, Human, HumanAlly, Computer, ComputerAlly, Network1, Network2, Neutral;

	/// <summary>
	/// Only one entry per side is allowed. Building a roster twice without calling Clear in between
	/// makes Dictionary.Add throw at the first repeated side.
	/// </summary>
	internal Dictionary<Player, PlayerClass> players = new Dictionary<Player, PlayerClass>();

	#region logic

	/// <summary>
	/// Remote player returns Network1 if local player is Network2 etc
	/// </summary>
	public PlayerClass RemotePlayer
	{
		// Any Local other than Network1 gives Network1, including in non-network games, where
		// Network1 is only set if a Network1 player was added.
		get { return Local == Network1 ? Network2 : Network1; }
	}

	public void AddPlayer(PlayerClass player)
	{
		Debug.Log("Add player: " + player);
		// A duplicate side throws here, before Local or any shortcut field is changed.
		players.Add(player.player, player);
		// If more than one human-controlled player is added, Local ends up as the last one.
		if (player.Control == PlayerControl.Human)
		{
			Local = player;
		}
		switch (player.player)
		{
			case Player.Human:
				Human = player;
				break;
			case Player.Computer:
				Computer = player;
				break;
			case Player.HumanAlly:
				HumanAlly = player;
				break;
			case Player.ComputerAlly:
				ComputerAlly = player;
				break;
			case Player.Network1:
				Network1 = player;
				break;
			case Player.Network2:
				Network2 = player;
				break;
			case Player.Neutral:
				Neutral = player;
				break;
		}
	}

	public PlayerClass GetPlayer(Player player)
	{
		// An unknown side is logged and gives null rather than throwing, so callers must check the
		// result.
		if (!players.ContainsKey(player))
		{
			Debug.LogError("Players not containt player:" + player);
			return null;
		}
		return players[player];
	}

	/// <summary>
	/// Linear scan in dictionary order that returns the first player whose NetworkPlayer matches,
	/// or null if none does.
	/// </summary>
	public PlayerClass GetPlayer(NetworkPlayer networkPlayer)
	{
		foreach (KeyValuePair<Player, PlayerClass> pair in players)
		{
			if (pair.Value.NetworkPlayer == networkPlayer)
			{
				return pair.Value;
			}
		}
		return null;
	}

	public void DetectGameType()
	{
		Debug.Log("DetectGameType");
		// The scene is only inspected when no type was set beforehand; a preset type skips
		// straight to the creation step below.
		if (Session.GameType == GameType.None)
		{
			LevelConfig level = null;
			Campaign campaign = Campaign.None;
			// The first campaign with a level whose Scene equals the loaded scene name wins. The
			// inner break keeps that level, and the outer break then records its campaign.
			foreach (CampaignConfig campaignConfig in CampaignSetup.Campaigns.Values)
			{
				level = null;
				foreach (LevelConfig levelConfig in campaignConfig.Levels)
				{
					if (levelConfig.Scene == Application.loadedLevelName)
					{
						level = levelConfig;
						break;
					}
				}
				if (level != null)
				{
					campaign = campaignConfig.Campaign;
					break;
				}
			}
			if (level == null)
			{
				bool isSkirmishLevel = false;
				// Only scenes that belong to no campaign are checked against the skirmish scene
				// list. The static Equals compares the strings by value.
				foreach (string skirmishScene in MultiplayerSetup.ScenesSets[MultiplayerKind.Skirmish])
				{
					if (Equals(skirmishScene, Application.loadedLevelName))
					{
						isSkirmishLevel = true;
						break;
					}
				}

				if (isSkirmishLevel)
				{
					Session.GameType = GameType.Skirmish;
					// Skirmish players are built right here with default races and difficulty, and
					// the check at 146 then skips CreatePlayers.
					CreateSkirmishPlayers(SkirmishSetup.HumanRace,SkirmishSetup.AIRace, "Human", SkirmishSetup.DefaultDifficultyLevel);
				}
				else
				{
					// Any other scene counts as Dev, and CreatePlayers fills it from a
					// NativeScenario or DevSetup.
					Session.GameType = GameType.Dev;
				}
			}
			else
			{
				Session.GameType = GameType.Campaign;
				Session.CurrentLevel = level;
				// A null load means there is no save, so a default save for this campaign is made.
				// An existing save is switched to this campaign instead. Both then get the
				// DevSetup difficulty and have the current level unlocked.
				Session.sessionPlayer = Session.LoadSave(false);
				if (Session.sessionPlayer == null)
				{
					Session.sessionPlayer = SessionPlayer.CreateDefaultSave(campaign);
				}
				else
				{
					Session.sessionPlayer.ChangeCampaign(campaign);
				}
				Session.sessionPlayer.DifficultyLevel = DevSetup.DifficultyLevel;
				Session.sessionPlayer.UnlockLevel(level);
			}
		}
		if (Session.GameType == GameType.Campaign)
		{
			// Runs for every campaign entry, including when the type was already Campaign before
			// this call.
			Session.sessionPlayer.AutoUpgradeBuildings(Session.CurrentLevel);
		}
		if (Session.GameType != GameType.Skirmish && Session.GameType != GameType.Network)
		{
			CreatePlayers();
		}
	}

	public void SetupPlayersForCampaignLevel()
	{
		// Reads Human and Computer through The.Players, so CreatePlayers must already have added
		// both. CreatePlayers calls this method last for that reason.
		PlayerClass human = The.Players.Human;
		PlayerClass computer = The.Players.Computer;

		LevelConfig level = Session.CurrentLevel;
		// Each spell level from the campaign's initial player is unlocked both in the save (raw)
		// and for this scene.
		foreach (var pair in Session.CurrentCampaignConfig.InitialHumanPlayer.SessionProgress.HeroSpellLevel)
		{
			human.sessionPlayer.UnlockSpellRaw(pair.Key, pair.Value);
			human.UnlockSpellForScene(pair.Key, pair.Value);
		}
		human.ResearchSpells(Session.CurrentCampaignConfig.ResearchedSpells);

		// These clears come after the base unlocks and research above and before the level's
		// additional lists, so the additional entries applied below are not wiped.
		if (level.OnlyAdditionalMonsters)
		{
			human.MonsterLevel.Clear();
		}
		if (level.OnlyAdditionalSpells)
		{
			human.HeroSpellLevel.Clear();
		}
		if (level.AdditionalUnlockedMonsters != null)
		{
			human.UnlockMonstersForScene(level.AdditionalUnlockedMonsters);
		}
		if (level.AdditionalResearchedMonsters != null)
		{
			human.ResearchMonsters(level.AdditionalResearchedMonsters);
		}
		if (level.AdditionalUnlockedSpells != null)
		{
			human.UnlockSpellsForScene(level.AdditionalUnlockedSpells);
		}
		if (level.AdditionalResearchedSpells != null)
		{
			human.ResearchSpells(level.AdditionalResearchedSpells);
		}
		if (Session.CurrentLevel.AdditionalComputerSpells != null)
		{
			// Only the keys are used here to research each spell. CreatePlayers already set the
			// levels of these spells at 275.
			foreach (KeyValuePair<SpellKind, int> pair in Session.CurrentLevel.AdditionalComputerSpells)
			{
				computer.ResearchSpell(pair.Key, false);
			}
		}
	}

	public void CreatePlayers()
	{
		Debug.Log("CreatePlayers:" + Session.GameType);
		SessionPlayer humanPlayer = null,
		              computerPlayer = null;
		GameResources humanInitialResources, computerInitialResources;
		Player humanPlayerSide, computerPlayerSide;
		PlayerControl humanPlayerController, computerPlayerController;
		List<Player> humanEnemies = new List<Player>(), computerEnemies = new List<Player>();
		List<Player> humanAllies = new List<Player> { Player.HumanAlly }, computerAllies = new List<Player> { Player.ComputerAlly };
		bool isCampaignGame = false;
		switch (Session.GameType)
		{
			case GameType.Dev:
				// A NativeScenario in the scene can supply either side's config. Each side falls
				// back to DevSetup on its own when the object or that side's config is missing.
				NativeScenario nativeScenario = UnityEngine.Object.FindObjectOfType(typeof(NativeScenario)) as NativeScenario;
				if (nativeScenario != null && nativeScenario.HumanPlayer != null)
					Session.sessionPlayer = humanPlayer = nativeScenario.HumanPlayer.Clone(Campaign.None);
				else
					Session.sessionPlayer = humanPlayer = DevSetup.HumanPlayer.Clone(Campaign.None);
				
				if (nativeScenario != null && nativeScenario.ComputerPlayer != null)
					computerPlayer = nativeScenario.ComputerPlayer.Clone(Campaign.None);
				else
					computerPlayer = DevSetup.ComputerPlayer.Clone(Campaign.None);
				
				humanInitialResources = new GameResources(DevSetup.InitialResources);
				computerInitialResources = new GameResources(DevSetup.InitialResources);
				
				humanPlayerSide = Player.Human;
				computerPlayerSide = Player.Computer;
				humanPlayerController = PlayerControl.Human;
				computerPlayerController = PlayerControl.Computer;
				
				humanEnemies.Add(computerPlayerSide);
				computerEnemies.Add(humanPlayerSide);
				
				humanPlayer.Name = "Human";
				computerPlayer.Name = "Computer";
				break;
			case GameType.Campaign:
				isCampaignGame = true;
				humanPlayer = Session.sessionPlayer;
				// Hero monster and race always come from the campaign's initial player. The
				// level's Human config is then merged over the save.
				humanPlayer.HeroMonster = CampaignSetup.Campaigns[Session.CurrentCampaignConfig.Campaign].InitialHumanPlayer.HeroMonster;
				humanPlayer.Race = CampaignSetup.Campaigns[Session.CurrentCampaignConfig.Campaign].InitialHumanPlayer.Race;
				if (Session.CurrentLevel.Players.ContainsKey(Player.Human))
				{
					humanPlayer.Merge(Session.CurrentLevel.Players[Player.Human]);
				}
				if (Session.CurrentLevel.Players.ContainsKey(Player.Computer))
				{
					// The level's Computer config takes priority; otherwise the campaign default
					// for Computer is cloned.
					computerPlayer = Session.CurrentLevel.Players[Player.Computer].Clone(Session.CurrentCampaignConfig.Campaign);
				}
				else
				{
					computerPlayer = Session.CurrentCampaignConfig.DefaultPlayers[Player.Computer].Clone();
				}
				computerPlayer.CheckHero();
				int monsterAddLevel = Session.sessionPlayer.GetMonsterAddLevel();
				int currrentlevelIndex = Session.GetCurrentLevelIndex();
				// Hero level is the campaign curve at the current level index plus the save's
				// monster add level. For example, a curve value of 5 at index 3 with an add level
				// of 2 gives 7.
				int computerHeroLevel = CampaignAiSetup.ComputerHeroLevel[Session.CurrentCampaignConfig.Campaign].GetIntValue(currrentlevelIndex) + monsterAddLevel;
				computerPlayer.HeroLevel[computerPlayer.HeroMonster] = computerHeroLevel;
				// The same max tier limits both the spell list and the monster list below.
				int maxTier = CampaignAiSetup.ComputerSkirmishAiMaxTier[Session.CurrentCampaignConfig.Campaign].GetIntValue(currrentlevelIndex);
				IEnumerable<SpellKind> spells = TiersSetup.GetSpells(computerPlayer.Race, maxTier);
				// The spell list is rebuilt: every tier spell not disabled by the level gets the
				// hero level. Additional spells are added only where missing, at their own listed
				// level, so a tier spell also listed as additional keeps the hero level.
				computerPlayer.HeroSpellLevel.Clear();
				foreach (SpellKind spellKind in spells)
				{
					if (!Session.CurrentLevel.ComputerDisabledSpells.Contains(spellKind))
					{
						computerPlayer.HeroSpellLevel.Add(spellKind, computerPlayer.HeroLevel[computerPlayer.HeroMonster]);
					}
				}
				if (Session.CurrentLevel.AdditionalComputerSpells != null)
				{
					foreach (KeyValuePair<SpellKind, int> pair in Session.CurrentLevel.AdditionalComputerSpells)
					{
						if (!computerPlayer.HeroSpellLevel.ContainsKey(pair.Key))
						{
							computerPlayer.HeroSpellLevel.Add(pair.Key, pair.Value);
						}
					}
				}
				// Human and Nature computer players get two race buildings at level 1 unless
				// already listed. Other known races are left unchanged, and an unknown race is
				// only logged.
				switch (computerPlayer.Race)
				{
					case Race.None:
						break;
					case Race.Human:
						if (!computerPlayer.BuildingLevel.ContainsKey(BuildingKind.Lumbermill))
						{
							computerPlayer.BuildingLevel.Add(BuildingKind.Lumbermill, 1);
						}
						if (!computerPlayer.BuildingLevel.ContainsKey(BuildingKind.CrystalMine))
						{
							computerPlayer.BuildingLevel.Add(BuildingKind.CrystalMine, 1);
						}
						break;
					case Race.Nature:
						if (!computerPlayer.BuildingLevel.ContainsKey(BuildingKind.BloomingWood))
						{
							computerPlayer.BuildingLevel.Add(BuildingKind.BloomingWood, 1);
						}
						if (!computerPlayer.BuildingLevel.ContainsKey(BuildingKind.CrystalTemple))
						{
							computerPlayer.BuildingLevel.Add(BuildingKind.CrystalTemple, 1);
						}
						break;
					case Race.Aliens:
						break;
					case Race.Neutral:
						break;
					default:
						Debug.LogError("ArgumentOutOfRangeException()");
						break;
				}
				foreach (MonsterKind monsterKind in TiersSetup.GetMonsters(computerPlayer.Race, maxTier))
				{
					// A monster the computer player already lists, for example from the level's
					// player config, keeps its listed level.
					if (!computerPlayer.MonsterLevel.ContainsKey(monsterKind))
					{
						computerPlayer.MonsterLevel.Add(monsterKind, The.gameLogic.DetectMonsterLevel(Session.CurrentCampaignConfig.Campaign, Player.Computer, monsterKind, Session.GetCurrentLevelIndex()));
					}
				}
				// Each side takes its resources from the level's override if one exists, otherwise
				// from the campaign's resource curve at the current level index.
				if (Session.CurrentLevel.InitialResources != null && Session.CurrentLevel.InitialResources.ContainsKey(Player.Human))
				{
					humanInitialResources = new GameResources(Session.CurrentLevel.InitialResources[Player.Human]);
				}
				else
				{
					humanInitialResources = new GameResources(Session.CurrentCampaignConfig.HumanInitialResources.MakeLevel(Session.GetCurrentLevelIndex()));
				}
				if (Session.CurrentLevel.InitialResources != null && Session.CurrentLevel.InitialResources.ContainsKey(Player.Computer))
				{
					computerInitialResources = new GameResources(Session.CurrentLevel.InitialResources[Player.Computer]);
				}
				else
				{
					computerInitialResources = new GameResources(Session.CurrentCampaignConfig.ComputerInitialResources.MakeLevel(Session.GetCurrentLevelIndex()));
				}
				humanPlayerSide = Player.Human;
				computerPlayerSide = Player.Computer;
				humanPlayerController = PlayerControl.Human;
				computerPlayerController = PlayerControl.Computer;
				// These replace the empty lists made at 206 and add AgainstAll as an enemy of both
				// main sides.
				humanEnemies = new List<Player> { Player.Computer, Player.ComputerAlly, Player.AgainstAll };
				computerEnemies = new List<Player> { Player.Human, Player.HumanAlly, Player.AgainstAll };
				humanPlayer.Name = "Human";
				computerPlayer.Name = "Computer";

				// The ally, against-all and neutral players are merged from the campaign defaults
				// and the level, and registered before the main pair. The same humanEnemies and
				// computerEnemies list objects are passed to the allies and later to the main
				// players.
				SessionPlayer humanAllyPlayerClass = PlayerClass.AutoMerge(Player.HumanAlly, Session.CurrentCampaignConfig.DefaultPlayers, Session.CurrentLevel.Players);

				AddPlayer(new PlayerClass(humanAllyPlayerClass, PlayerControl.Computer, Player.HumanAlly, new GameResources(), Color.red, new List<Player> { Player.Human }, humanEnemies, true));

				SessionPlayer computerAllyPlayerClass = PlayerClass.AutoMerge(Player.ComputerAlly, Session.CurrentCampaignConfig.DefaultPlayers, Session.CurrentLevel.Players);

				AddPlayer(new PlayerClass(computerAllyPlayerClass, PlayerControl.Computer, Player.ComputerAlly, new GameResources(), Color.red, new List<Player> { Player.Computer }, computerEnemies, true));

				SessionPlayer allAgainsAll = PlayerClass.AutoMerge(Player.AgainstAll, Session.CurrentCampaignConfig.DefaultPlayers, Session.CurrentLevel.Players);
				// AgainstAll has no allies and treats all four main and ally sides as enemies.
				// Neutral, next, has neither allies nor enemies.
				AddPlayer(new PlayerClass(allAgainsAll, PlayerControl.Computer, Player.AgainstAll, new GameResources(), Color.red, new List<Player>(), new List<Player> { Player.Human, Player.Computer, Player.ComputerAlly, Player.HumanAlly }, true));

				AddPlayer(new PlayerClass(PlayerClass.AutoMerge(Player.Neutral, Session.CurrentCampaignConfig.DefaultPlayers, Session.CurrentLevel.Players), PlayerControl.Computer, Player.Neutral, new GameResources(), Color.red, new List<Player>(), new List<Player>(), true));
				break;
			default:
				// Returns before any player is added, so an unsupported type leaves the roster
				// empty.
				Debug.LogError("Unsupported game type " + Session.GameType);
				return;
		}
		// Both main players are built after the switch from whatever the branch chose: the human
		// side is green and the opponent red.
		PlayerClass localPlayer = new PlayerClass(humanPlayer, humanPlayerController, humanPlayerSide, humanInitialResources, Color.green, humanAllies, humanEnemies, isCampaignGame);
		PlayerClass remotePlayer = new PlayerClass(computerPlayer, computerPlayerController, computerPlayerSide, computerInitialResources, Color.red, computerAllies, computerEnemies, isCampaignGame);
		
		localPlayer.Enemy = remotePlayer;
		remotePlayer.Enemy = localPlayer;
		
		// The human-controlled player becomes Local through AddPlayer.
		AddPlayer(localPlayer);
		AddPlayer(remotePlayer);

		//Fill enemies
		foreach (KeyValuePair<Player, PlayerClass> pair in The.Players.players)
		{
			// Runs only after every side, allies included, is registered.
			pair.Value.FillEnemies();
		}
		if (Session.GameType == GameType.Campaign)
		{
			// An exception during level setup is logged and not rethrown, so the players stay
			// registered without the level's unlocks.
			try
			{
				SetupPlayersForCampaignLevel();
			}
			catch (Exception exception)
			{
				Debug.LogError(exception.ToString());
			}
		}
	}

	public void Clear()
	{
		// Each player is cleared before the dictionary is emptied. The shortcut fields and Local
		// keep their old references until the next AddPlayer overwrites them.
		foreach (KeyValuePair<Player, PlayerClass> pair in players)
		{
			pair.Value.Clear();
		}
		players.Clear();
		if (Session.sessionPlayer != null)
			Session.sessionPlayer.player = null;
	}

	public void CreateSkirmishPlayers(Race localRace, Race computerRace, string localName, DifficultyLevel difficultyLevel)
	{
		List<Player> humanEnemies = new List<Player>(), computerEnemies = new List<Player>();
		List<Player> humanAllies = new List<Player> { Player.HumanAlly }, computerAllies = new List<Player> { Player.ComputerAlly };
		// None falls back to the default difficulty, which then selects both sides' starting
		// resources. A race of None likewise falls back to the SkirmishSetup races.
		if (difficultyLevel == DifficultyLevel.None)
		{
			difficultyLevel = SkirmishSetup.DefaultDifficultyLevel;
		}
		SessionPlayer humanPlayer = new InitialProgress().Clone(Campaign.None);
		SessionPlayer computerPlayer = new InitialProgress().Clone(Campaign.None);
		humanPlayer.Name = localName;
		computerPlayer.Name = "Computer";
		humanPlayer.DifficultyLevel = difficultyLevel;
		humanPlayer.SetSkirmishOrMultiplayerRace(localRace == Race.None ? SkirmishSetup.HumanRace : localRace, true);
		computerPlayer.SetSkirmishOrMultiplayerRace(computerRace == Race.None ? SkirmishSetup.AIRace : computerRace, false);

		GameResources humanInitialResources = new GameResources(SkirmishSetup.InitialHumanResources[difficultyLevel]);
		GameResources computerInitialResources = new GameResources(SkirmishSetup.InitialComputerResources[difficultyLevel]);

		Player humanPlayerSide = Player.Human;
		Player computerPlayerSide = Player.Computer;

		humanEnemies.Add(computerPlayerSide);
		computerEnemies.Add(humanPlayerSide);

		// The human's progress becomes the session player, as in the other build paths.
		Session.sessionPlayer = humanPlayer;

		PlayerClass localPlayer = new PlayerClass(humanPlayer, PlayerControl.Human, humanPlayerSide, humanInitialResources, Color.green, humanAllies, humanEnemies, false);
		PlayerClass remotePlayer = new PlayerClass(computerPlayer, PlayerControl.Computer, computerPlayerSide, computerInitialResources, Color.red, computerAllies, computerEnemies, false);
		localPlayer.Enemy = remotePlayer;
		remotePlayer.Enemy = localPlayer;

		AddPlayer(localPlayer);
		AddPlayer(remotePlayer);

		//Fill enemies
		foreach (KeyValuePair<Player, PlayerClass> pair in The.Players.players)
		{
			pair.Value.FillEnemies();
		}
	}

	public void CreateNetworkPlayers(Race localRace, string localName,bool localIsServer)
	{
		Debug.Log("!!!!!!! CreateNetworkPlayers");
		// The server always takes Network1 and the client Network2, which RemotePlayer relies on.
		Player localPlayerSide = localIsServer ? Player.Network1 : Player.Network2;
		Player remotePlayerSide = localIsServer ? Player.Network2 : Player.Network1;

		PlayerControl localPlayerControl = PlayerControl.Human;
		PlayerControl remotePlayerControl = PlayerControl.Network;

		SessionPlayer humanPlayer;
		bool progressFromCampaign;
		// With campaign progress enabled, the saved progress is loaded, or a default Human
		// campaign save is made if none exists. Its race and campaign group are then set for this
		// match. Otherwise a fresh initial progress is used.
		if (GlobalSetup.MultiplayerProgressFromCampaign)
		{
			progressFromCampaign = true;
			humanPlayer = SessionPlayer.LoadProgress();
			if (humanPlayer == null)
			{
				Debug.Log("CreateDefaultSave");
				humanPlayer = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
			}
			humanPlayer.SetRace(localRace);
			humanPlayer.CurrentCampaignGroup = CampaignGroup.SteamDefense;
		}
		else
		{
			progressFromCampaign = false;
			humanPlayer = new InitialProgress().Clone(Campaign.None);
			humanPlayer.SetSkirmishOrMultiplayerRace(localRace,true);
		}
		humanPlayer.Name = localName;

		GameResources humanInitialResources = new GameResources(MultiplayerSetup.InitialResources);

		Session.sessionPlayer = humanPlayer;

		// Neither network player has allies, and each one's only enemy is the other network side.
		PlayerClass localPlayer = new PlayerClass(humanPlayer, localPlayerControl, localPlayerSide, humanInitialResources, Color.green, new List<Player>(), new List<Player> { remotePlayerSide }, progressFromCampaign);

		// The remote side starts from blank initial progress with a placeholder name and Network
		// control.
		SessionPlayer enemyProgress = new InitialProgress().Clone(Campaign.None);
		enemyProgress.Name = "(Unknown)";

		GameResources computerInitialResources = new GameResources(MultiplayerSetup.InitialResources);
		PlayerClass remotePlayer = new PlayerClass(enemyProgress, remotePlayerControl, remotePlayerSide, computerInitialResources, Color.red, new List<Player>(), new List<Player> { localPlayerSide }, progressFromCampaign);

		localPlayer.Enemy = remotePlayer;
		remotePlayer.Enemy = localPlayer;

		AddPlayer(localPlayer);
		AddPlayer(remotePlayer);
		//Fill enemies
		foreach (KeyValuePair<Player, PlayerClass> pair in The.Players.players)
		{
			pair.Value.FillEnemies();
		}
	}
	#endregion
}
