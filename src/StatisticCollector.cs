/*
 * Static queue between the game code and one statistics reporter. Each public event method builds
 * a GameStat and passes it to Report. Report queues the event while statistics are enabled and
 * flushes when asked or when BatchSize events are waiting. Flush groups the queue by each event's
 * url and writes one GameUpdate per group. Init must run before any flush can send anything, and
 * ApplicationQuit ends by shutting the reporter down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the game's statistics events and hands them, in batches per path, to the statistics
/// reporter (AbstractStatisticReporter.cs). Nothing is collected while GlobalSetup.StatisticEnabled
/// is off; an event reported with flush set is sent at once with what is waiting.
/// </summary>
public static class StatisticCollector
{
	private const int BatchSize = 20;
	private static AbstractStatisticReporter reporter;
	private static readonly List<GameStat> pending = new List<GameStat>();

	public static void Init()
	{
		// Does nothing while a reporter exists; after ApplicationQuit clears it, a new call
		// creates a fresh one.
		if (reporter != null || !GlobalSetup.StatisticEnabled) return;
		try
		{
			AbstractStatisticReporter newReporter = new SplunkUdpReporter();
			newReporter.Init();
			// The field is set only after Init returns, so a reporter whose Init throws is never
			// used; that failure turns statistics off for the whole game.
			reporter = newReporter;
		}
		catch (Exception e)
		{
			Debug.Log("Statistics are off: " + e.Message);
			GlobalSetup.StatisticEnabled = false;
		}
	}

	private static void Report(GameStat stat, bool flush = false)
	{
		if (!GlobalSetup.StatisticEnabled) return;
		pending.Add(stat);
		// Example: with 19 events waiting, the 20th triggers a flush even without flush set.
		if (flush || pending.Count >= BatchSize) Flush();
	}

	/// <summary>
	/// Sends what is waiting; without a reporter (not initialized, or statistics off) it is dropped.
	/// </summary>
	public static void Flush()
	{
		if (pending.Count == 0) return;
		if (reporter == null || !GlobalSetup.StatisticEnabled)
		{
			// Waiting events are discarded rather than kept, so events reported before Init are
			// lost if a flush comes first.
			pending.Clear();
			return;
		}
		Dictionary<string, List<GameStat>> byPath = new Dictionary<string, List<GameStat>>();
		foreach (GameStat stat in pending)
		{
			// Events without a url share the empty-string group.
			string path = stat.url ?? string.Empty;
			if (!byPath.ContainsKey(path)) byPath[path] = new List<GameStat>();
			byPath[path].Add(stat);
		}
		// The queue is emptied before writing, so each event is handed to the reporter at most
		// once.
		pending.Clear();
		foreach (KeyValuePair<string, List<GameStat>> batch in byPath)
		{
			reporter.Write(new GameUpdate(batch.Key, batch.Value));
		}
	}

	public static void GameStart()
	{
		Report(new GameStart());
	}

	public static void PlayerAuthorized(AuthData auth, SaveProgressState saveState, int rubies, string partnerName)
	{
		// A missing auth or save state sends null in its place; language and platform are sent by
		// name.
		GameInit stat = new GameInit(auth != null ? auth.loginToken : null,
			saveState != null ? saveState.localSaveHash : null, saveState != null ? saveState.remoteSaveHash : null,
			rubies, Session.CurrentLanguage.ToString(), Application.platform.ToString());
		stat.partner = partnerName;
		Report(stat, true);
	}

	/// <summary>
	/// Sends the quit event with what is waiting and closes the reporter.
	/// </summary>
	public static void ApplicationQuit(AuthData auth)
	{
		Report(new GameQuit(auth != null ? auth.loginToken : null), true);
		// The quit event is flushed first, while the reporter still exists.
		if (reporter != null)
		{
			reporter.Shutdown();
			reporter = null;
		}
	}

	public static void Error(LogType type, string message, string where = null, bool flush = false)
	{
		Report(new ErrorEvent(type, message, where), flush);
	}

	public static void GenericEvent(string name, bool flush)
	{
		Report(new GenericEvent(name), flush);
	}

	public static void SupportEvent(string message, bool flush)
	{
		Report(new SupportEvent(message), flush);
	}

	public static void GameStolen(string domain)
	{
		Report(new GameStolen(domain), true);
	}

	public static void HackingAttempt(string what)
	{
		Report(new HackingAttempt(what), true);
	}

	public static void NetworkEvent(string type, string details)
	{
		Report(new NetworkEvent(type, details));
	}

	public static void SaveInfo(string localHash, string lastKnownServerHash, string serverHash, string description, string type)
	{
		Report(new SaveInfo(localHash, lastKnownServerHash, serverHash, description, type));
	}

	public static void ReportConsume(WealthType type, int delta, int balance, TransactionType txType)
	{
		Report(new TransactionReport(type, delta, balance, txType.ToString()));
	}

	public static void FinishLevel(FinishState finishState, float duration)
	{
		Report(new LevelFinish(Session.SelectedDifficultyLevel, finishState, duration), true);
	}

	public static void HeroLevelReceived(int heroLevel)
	{
		Report(new HeroLevelReceived(heroLevel));
	}

	public static void HeroSkillUpgraded(SkillKind skill, int skillLevel, int heroLevel)
	{
		Report(new HeroLevelUp(skill, skillLevel, heroLevel));
	}

	public static void MonsterUpgraded(MonsterKind kind, int level)
	{
		Report(new MonsterUpgrade(kind, level));
	}

	public static void SpellUpgraded(SpellKind kind, int level)
	{
		Report(new SpellUpgrade(kind, level));
	}

	public static void BuildingUpgraded(BuildingKind kind, int level)
	{
		Report(new BuildingUpgrade(kind, level));
	}

	public static void Researched(string what, Player player)
	{
		Report(new Research(what, player));
	}

	public static void UnitBuilt(Monster monster)
	{
		Player player = Player.None;
		// A monster without an attackable or an owning player is reported as Player.None.
		if (monster.attackable != null && monster.attackable.player != null) player = monster.attackable.player.player;
		Report(new UnitBuiltStat(monster.MonsterKind.ToString(), player));
	}

	public static void ReportArtifactSell(ArtifactKind kind, int level)
	{
		Report(new ArtifactSell(kind, level));
	}

	public static void ReportSuccessfulUpgrade(ArtifactKind kind, int level)
	{
		Report(new ArtifactUpgrade(kind, level));
	}

	public static void ReportFailedUpgrade(ArtifactKind kind, int level)
	{
		Report(new ArtifactFailedUpgrade(kind, level));
	}

	/// <summary>
	/// An error or warning the game logged, with where it happened.
	/// </summary>
	public class ErrorEvent : GameStat
	{
		public string logType;
		public string message;
		public string where;

		public ErrorEvent(LogType type, string message, string where) : base("error")
		{
			// The log type is stored by its enum name.
			logType = type.ToString();
			this.message = message;
			this.where = where;
		}
	}
}
