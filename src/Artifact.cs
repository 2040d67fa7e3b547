using System;
using System.Globalization;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// One item the hero owns: its kind (the setup in ArtifactsSetup), level and serial (its key in the
/// player's artifacts), durability (1 new, 0 broken; worn by play time while equipped) and an
/// optional expiry. Where it lies (slot, positionInSlot) is kept by SessionPlayer; positions are not
/// saved, as SessionPlayer restores them from its slot lists on load.
/// </summary>
public class Artifact
{
	public ArtifactKind ArtifactKind;
	public int Level = 1;
	public int Serial;
	public float Durability = 1f;
	public DateTime? expireDate;
	public ArtifactSlot slot = ArtifactSlot.None;
	public int positionInSlot = -1;
	/// <summary>
	/// Time.time of the last wear check; wear counts from here.
	/// </summary>
	public float LastDurabilityCheck;
	/// <summary>
	/// The equipment screen's slot showing this artifact, set by that screen (null when not shown).
	/// </summary>
	public ArtifactItemSlot CurrentStandartItemSlot;

	public Artifact(ArtifactKind artifactKind) : this(artifactKind, 1, 0)
	{
	}

	public Artifact(ArtifactKind artifactKind, int level, int serial)
	{
		ArtifactKind = artifactKind;
		Level = level;
		Serial = serial;
		LastDurabilityCheck = Time.time;
	}

	public ArtifactsConfig Config
	{
		get { return ArtifactsSetup.Artifacts[ArtifactKind]; }
	}

	public ArtifactSlot GetWorkingSlot()
	{
		return Config.Slot;
	}

	/// <summary>
	/// True when the player's artifacts hold this very artifact under its serial.
	/// </summary>
	public bool IsOwnedBy(SessionPlayer player)
	{
		if (player == null || player.Artifacts == null) return false;
		Artifact owned;
		return player.Artifacts.TryGetValue(Serial, out owned) && owned == this;
	}

	private bool IsExpired()
	{
		return expireDate.HasValue && expireDate.Value <= DateTime.Now;
	}

	/// <summary>
	/// Seconds until the artifact expires; 0 when it has no expiry or has expired.
	/// </summary>
	public float ExpireAfter()
	{
		if (!expireDate.HasValue) return 0;
		return Mathf.Max(0f, (float)(expireDate.Value - DateTime.Now).TotalSeconds);
	}

	private bool FitsRace(SessionPlayer player)
	{
		return player == null || Config.Race == Race.Neutral || Config.Race == player.Race;
	}

	/// <summary>
	/// Gives its bonuses: not broken, not expired and of the player's race (or neutral).
	/// </summary>
	public bool IsWorking(SessionPlayer player)
	{
		return Durability > 0f && !IsExpired() && FitsRace(player);
	}

	public bool CanBeEquipped(SessionPlayer player)
	{
		return GetWorkingSlot() != ArtifactSlot.None && IsWorking(player);
	}

	public bool CanSell(SessionPlayer player)
	{
		return Config.CanSell && IsOwnedBy(player);
	}

	public bool CanRepair(SessionPlayer player)
	{
		return IsOwnedBy(player) && Durability <= 0.9999f && !IsExpired();
	}

	public bool CanUpgrade(SessionPlayer player)
	{
		return IsOwnedBy(player) && Level < Config.MaxArtifactLevel && !IsExpired();
	}

	public void OnEquip()
	{
		DurabilityChecked();
	}

	public void DurabilityChecked()
	{
		LastDurabilityCheck = Time.time;
	}

	public void IncreaseLevel()
	{
		Level = Math.Min(Level + 1, Config.MaxArtifactLevel);
	}

	public int GetSellPrice()
	{
		return lfloat.GetIntValue(Config.SellPriceGold, Level);
	}

	public int GetUpgradeCost()
	{
		return lfloat.GetIntValue(Config.UpgradeCostGold, Level);
	}

	public float GetUpgradeProbability()
	{
		return lfloat.GetValue(Config.UpgradeProbability, Level);
	}

	/// <summary>
	/// The level's repair price for the durability lost (at least 1), e.g. half of it at 0.5.
	/// </summary>
	public int GetRepairPriceGold()
	{
		return RepairPrice(lfloat.GetValue(Config.RepairCostGold, Level));
	}

	public int GetRepairPriceRubies()
	{
		return RepairPrice(lfloat.GetValue(Config.RepairCostRubies, Level));
	}

	private int RepairPrice(float fullPrice)
	{
		return Mathf.Max(1, Mathf.CeilToInt(fullPrice * (1f - Mathf.Clamp01(Durability))));
	}

	/// <summary>
	/// The stats text at the given level (0: its own level).
	/// </summary>
	public string GetStatsDescription(SessionPlayer player, int level)
	{
		return Config.ArtifactDescription(ArtifactKind, level == 0 ? Level : level, player);
	}

	/// <summary>
	/// Removes the artifact from the current player (when it expires).
	/// </summary>
	public void Destroy()
	{
		SessionPlayer player = Session.GetPlayer();
		if (player != null && IsOwnedBy(player))
		{
			player.DestroyArtifact(this);
		}
	}

	public static Artifact DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		ArtifactKind kind;
		if (!Enum.TryParse(source.GetString("ArtifactKind"), out kind))
		{
			throw new InvalidSaveException("CorruptedSaveFile", "Unknown artifact " + source.GetString("ArtifactKind"));
		}
		Artifact artifact = new Artifact(kind, Math.Max(1, (int)source.GetLong("Level")), (int)source.GetLong("Serial"));
		double durability = source.GetNumber("Durability");
		artifact.Durability = double.IsNaN(durability) ? 1f : Mathf.Clamp01((float)durability);
		string expire = source.GetString("expireDate");
		DateTime expireDate;
		if (!string.IsNullOrEmpty(expire) && DateTime.TryParse(expire, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out expireDate))
		{
			artifact.expireDate = expireDate;
		}
		return artifact;
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"Artifact");
		json.Add("ArtifactKind", ArtifactKind.ToString());
		json.Add("Level", (long)Level);
		json.Add("Serial", (long)Serial);
		json.Add("Durability", (double)Durability);
		if (expireDate.HasValue) json.Add("expireDate", expireDate.Value.ToString("o", CultureInfo.InvariantCulture));
		return json;
	}

	public override string ToString()
	{
		return string.Format("{0} L{1} #{2} ({3:0.##})", ArtifactKind, Level, Serial, Durability);
	}
}
