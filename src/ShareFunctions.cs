/*
 * Turns one game event into a ShareObject for posting. Every public method picks its event's
 * ShareActionTypes value and fills a dictionary whose keys are the placeholder names the post's
 * texts use. Numbers go in as text, and names are passed through Localization.Get. Create then
 * adds the picture and builds the object. Most methods also set one field of the returned object
 * to the event's raw value (level, kind, artifact or level index), beside the text values.
 */
using System.Collections.Generic;

/// <summary>
/// Builds the share posts of the game's events: the post's texts come from ShareObject, filled with
/// the event's values ($level$, $unitName$ ...); the picture is the partner's share icon.
/// </summary>
public static class ShareFunctions
{
	private static ShareObject Create(ShareActionTypes action, Dictionary<string, string> values)
	{
		// Without an integration service there is no partner icon, so the image is the empty
		// string rather than a call on a missing service.
		string image = Session.IntegrationServiceExists() ? Session.IntegrationService.GetPartnerShareIcon() : string.Empty;
		return new ShareObject(action, image, values);
	}

	public static ShareObject GetShareObjectBonus(BonusResponse bonus)
	{
		// Chained daily, per-day, referral and VIP bonuses each have their own action; any other
		// bonus type falls to the one-time action.
		ShareActionTypes action;
		switch (bonus.bonusType)
		{
			case BonusType.PER_DAY_CHAINED:
				action = ShareActionTypes.BonusDaily;
				break;
			case BonusType.PER_DAY:
				action = ShareActionTypes.BonusPerDay;
				break;
			case BonusType.REFERRAL:
				action = ShareActionTypes.BonusReferral;
				break;
			case BonusType.VIP:
				action = ShareActionTypes.BonusVip;
				break;
			default:
				action = ShareActionTypes.BonusOneTime;
				break;
		}
		// For an item reward the text is the localized bonus name; any other reward shows its
		// amount as a number, so an amount of 50 becomes "50".
		string amount = bonus.rewardType == RewardType.ITEM ? Localization.Get(bonus.name) : bonus.amount.ToString();
		return Create(action, new Dictionary<string, string> { { "bonusAmount", amount } });
	}

	public static ShareObject GetShareObjectCollectArtifact(Artifact artifact)
	{
		// The artifact's name comes from its kind's localized text, and the artifact object itself
		// is attached to the share.
		ShareObject share = Create(ShareActionTypes.CollectArtifact,
			new Dictionary<string, string> { { "artifactName", Localization.Get(artifact.ArtifactKind.ToString()) } });
		share.artifact = artifact;
		return share;
	}

	public static ShareObject GetShareObjectLevelUp(int level)
	{
		ShareObject share = Create(ShareActionTypes.LevelUp, new Dictionary<string, string> { { "level", level.ToString() } });
		share.currentHeroLevel = level;
		return share;
	}

	public static ShareObject GetShareObjectWin(int starsCount, DifficultyLevel difficultyLevel)
	{
		// Without a current level the index falls back to 0. The index is zero-based, so the text
		// shows it plus one: index 4 is posted as "5" and the fallback as "1", while the raw index
		// goes to CurrentLevelIndex.
		int levelIndex = Session.CurrentLevel != null ? Session.CurrentLevel.Index : 0;
		ShareObject share = Create(ShareActionTypes.Win, new Dictionary<string, string>
		{
			{ "levelNumber", (levelIndex + 1).ToString() },
			{ "stars", starsCount.ToString() },
			{ "difficulty", Localization.Get(difficultyLevel.ToString()) }
		});
		share.CurrentLevelIndex = levelIndex;
		return share;
	}

	public static ShareObject GetShareObjectUnlockMonster(MonsterKind kind)
	{
		ShareObject share = Create(ShareActionTypes.UnlockMonster, new Dictionary<string, string> { { "unitName", Localization.Get(kind.ToString()) } });
		share.monsterKind = kind;
		return share;
	}

	public static ShareObject GetShareObjectUpgradeMonster(MonsterKind kind, int level)
	{
		ShareObject share = Create(ShareActionTypes.UpgradeMonster, new Dictionary<string, string>
		{
			{ "unitName", Localization.Get(kind.ToString()) },
			{ "level", level.ToString() }
		});
		share.monsterKind = kind;
		return share;
	}

	public static ShareObject GetShareObjectUnlockSpell(SpellKind kind)
	{
		ShareObject share = Create(ShareActionTypes.UnlockSpell, new Dictionary<string, string> { { "spellName", Localization.Get(kind.ToString()) } });
		share.spellKind = kind;
		return share;
	}

	public static ShareObject GetShareObjectUpgradeSpell(SpellKind kind, int level)
	{
		ShareObject share = Create(ShareActionTypes.UpgradeSpell, new Dictionary<string, string>
		{
			{ "spellName", Localization.Get(kind.ToString()) },
			{ "level", level.ToString() }
		});
		share.spellKind = kind;
		return share;
	}

	public static ShareObject GetShareObjectUnlockBuilding(BuildingKind kind)
	{
		ShareObject share = Create(ShareActionTypes.UnlockBuilding, new Dictionary<string, string> { { "buildingName", Localization.Get(kind.ToString()) } });
		share.buildingKind = kind;
		return share;
	}

	public static ShareObject GetShareObjectUpgradeBuilding(BuildingKind kind, int level)
	{
		ShareObject share = Create(ShareActionTypes.UpgradeBuilding, new Dictionary<string, string>
		{
			{ "buildingName", Localization.Get(kind.ToString()) },
			{ "level", level.ToString() }
		});
		share.buildingKind = kind;
		return share;
	}
}
