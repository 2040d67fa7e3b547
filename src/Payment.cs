/*
 * Declares the contracts between the game and a store or platform integration. These are a
 * purchase delegate, a callback interface for login, balance, backup and friend events, and the
 * IPaymentService surface for auth, purchases, prices, sharing, progress reports and screen-change
 * notices. Items, partners, publishers, bonuses, rewards and offers are enums numbered by
 * position. Payment reads a single string field out of a JSON reply.
 */
using System;
using System.Collections;

/// <summary>
/// Reports the bought item, the balance after the purchase and how much the purchase added.
/// </summary>
public delegate void PurchaseCallback(ItemType type, int balance, int amountAdded);

public interface IntegrationCallback
{
	void OnLoginFailed(string message);

	void OnConnectionFailed(string errorMessage);

	void OnAuthorizationSuccessSaveReady();

	void OnRubiesChanged();

	void OnLoadFromBackup();

	void OnFriendsReceived();

	void OnPaymentSystemInit();
}

public interface IPaymentService
{
	void InviteFriends();

	string GetPartnerUrl();

	string GetPartnerName();

	/// <summary>
	/// Returns an IEnumerator, so the request can run as a Unity coroutine across several frames.
	/// </summary>
	IEnumerator RequestAuthCoroutine(AuthRequest request);

	AuthRequest GetAuthRequest();

	void Auth(string userID);

	/// <summary>
	/// Takes the purchase callback, the integration callback and the user id in one call;
	/// SetCallback replaces only the integration callback.
	/// </summary>
	void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid);

	void Purchase(ItemType type);

	void OnFirstRun();

	void SyncFriends(string syncData);

	void SetCallback(IntegrationCallback aCallback);

	void NotifyWhenLivesFull(bool onlyWhenEmpty);

	string GetClientId();

	string GetClientName();

	string GetItemPrice(ItemType type);

	/// <summary>
	/// Carries the delta as well as the new value, with the transaction type and the time of the
	/// change.
	/// </summary>
	void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime);

	bool IsFriendsSupported();

	void ParseParams(string userid = "");

	void CallStreamPublish(ShareObject shareObject, bool isAutomatic = false);

	void ReportHeroLevelUp(MonsterKind hero, int level);

	void ReportCampaignCompleted(Campaign campaign);

	ItemType[] ListAvailableRubiesPacks();

	float GetAuthTimeout();

	void IncomeTimerEnded(WealthType wealthType);

	bool CanLoginWithFacebook();

	bool CanLoginWithOk();

	string GetPartnerShareIcon();

	bool CanShare();

	bool OnExit();

	void OnEnteredMenu();

	void OnEnteredCampaignMap();

	void OnEnteredMission();

	void OnLeftCampaignMap();

	void OnPause();

	string GetClientSystemId();

	bool CanReadPrefs();
}

/// <summary>
/// Items are numbered by position, so purchase_rubies is 0; inserting an item before the end would
/// shift the value of every item after it.
/// </summary>
public enum ItemType
{
	purchase_rubies,
	premium_account,
	purchase_100_rubies,
	purchase_250_rubies,
	purchase_750_rubies,
	purchase_2000_rubies,
	purchase_30_rubies,
	purchase_55_rubies,
	purchase_120_rubies,
	purchase_260_rubies,
	purchase_700_rubies,
	purchase_1500_rubies,
	purchase_25_rubies_playstore,
	purchase_55_rubies_playstore,
	purchase_120_rubies_playstore,
	purchase_260_rubies_playstore,
	purchase_700_rubies_playstore,
	purchase_1500_rubies_playstore,
	purchase_4000_rubies_playstore,
	purchase_25_rubies_appstore,
	purchase_55_rubies_appstore,
	purchase_120_rubies_appstore,
	purchase_260_rubies_appstore,
	purchase_700_rubies_appstore,
	purchase_1500_rubies_appstore,
	purchase_4000_rubies_appstore,
	purchase_25_rubies,
	purchase_350_rubies,
	purchase_4000_rubies,
	purchase_25_rubies_samsung,
	purchase_55_rubies_samsung,
	purchase_120_rubies_samsung,
	purchase_260_rubies_samsung,
	purchase_700_rubies_samsung,
	purchase_1500_rubies_samsung,
	purchase_4000_rubies_samsung,
}

public enum DaldeRioPaymentSystem
{
	Paypal,
	Xsolla,
}

/// <summary>
/// Unknown sits in the middle at 18, not at the end, so it is neither the largest value nor a
/// count.
/// </summary>
public enum PartnerKind
{
	None,
	Cheats,
	Dalderio,
	Inbox,
	Facebook,
	Soomla,
	Ok,
	Vk,
	Kongregate,
	Moimir,
	Samsung,
	Nopay,
	Fog,
	NotDoppler,
	DalderioStandalone,
	BririrelMobile,
	WildTangent,
	OkAndroid,
	Unknown,
	UC,
	NetDragon,
	WeChat,
	PlaystoreAndroid,
	Amazon,
	Draugiem,
	AppStoreiOS,
	MiniJ,
	DalvezoGames,
	SoomlaChinese,
	WdPay,
	UnibillChinese,
}

public enum PublisherKind
{
	Default,
	Eva,
	Fog,
	NotDoppler,
	EvaVk,
	Kongregate,
	MiniJ,
	DalvezoGames,
}

public enum GoldPack
{
	Pack25,
	Pack50,
	Pack100,
	Pack200,
	Pack500,
	Pack1000,
}

public enum BonusKind
{
	VipBonusGold,
	VipBonusStars,
	VipBonusRubies,
	ChainedBonus,
	RegistrationBonus,
}

public enum BonusType
{
	PER_DAY,
	PER_DAY_CHAINED,
	ONE_TIME,
	REFERRAL,
	VIP,
}

public enum RewardType
{
	RUBIES,
	GOLD,
	ITEM,
	LIFE,
	STARS,
}

public enum GiftType
{
	LIFE,
}

public enum OfferEvent
{
	None,
	GameStart,
	LevelLose,
}

/// <summary>
/// MaxOfferCount is 11: one past the last offer, and equal to the number of members before it, None
/// included.
/// </summary>
public enum OfferId
{
	None,
	PremiumAccount,
	Jetpack,
	Hammer,
	Boiler,
	PlatinumReactionCatalyst,
	Gold,
	ChainLightning,
	ElfArcher,
	PredatorFlower,
	WisdomCrownOfTheAncients,
	MaxOfferCount,
}

public enum ShareActionTypes
{
	BonusDaily,
	BonusReferral,
	BonusPerDay,
	BonusOneTime,
	BonusVip,
	CollectArtifact,
	UnlockMonster,
	UnlockSpell,
	UnlockBuilding,
	UpgradeMonster,
	UpgradeSpell,
	UpgradeBuilding,
	BuyItem,
	BuyVip,
	LevelUp,
	Win,
}

public enum ShareImageSize
{
	Standart,
	Small,
}

/// <summary>
/// Receives the whole WWWRequest, while ResponseDataCallback receives only the raw bytes of the
/// reply.
/// </summary>
public delegate void ResponseCallback(WWWRequest request);

public delegate void ResponseDataCallback(byte[] responseData);

/// <summary>
/// Reply to InitPayment: the external page where the player pays.
/// </summary>
public class Payment
{
	public string externalLink;

	/// <summary>
	/// Returns null for a null source; otherwise returns a new Payment holding only the
	/// externalLink string read from the object.
	/// </summary>
	public static Payment DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		if (source == null) return null;
		return new Payment { externalLink = source.GetString("externalLink") };
	}
}
