/*
 * Singleton Unity component that connects the game to a partner payment service and to the lobby
 * REST server. StartSystem picks a lobby and calls Init, which creates the payment service;
 * InitSystemCoroutine then waits for authorization and decides whether the local or the server
 * save wins. Nearly every server call is built by a helper that returns null without currentAuth
 * and otherwise signs the request through WrapRequest. The request is then sent by a
 * SendPostRequest-style coroutine whose callback decodes the reply. Player wealth, the queue of
 * unreported transactions and the save hashes live in PlayerPrefs under keys suffixed with the
 * client uid. Background coroutines retry queued transactions, ping for bonuses and gifts, and run
 * multiplayer matchmaking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using HTTP;
using UnityEngine;
using Random = UnityEngine.Random;

public class IntegrationService : SingletonScript, PlayerWealth, IntegrationCallback
{
	/// <summary>
	/// Holds the queue of bonuses and the gift timer; ReportBonus and ping replies append bonuses,
	/// and ShowGiftsAndBonusesPopup takes them from the front.
	/// </summary>
	public LoginData LoginData = new LoginData(null);

	public TextAsset publicKey;
	/// <summary>
	/// Prefab instantiated under GuiBase.PanelCenter by ShowMergeDialogCoroutine; it needs children
	/// named Button1 and Button2, each with a Label holding a UILabel.
	/// </summary>
	public GameObject MergeDialog;
	public TextAsset OpenExternalUrlJS;
	// convenient field to access authorization info
	public AuthData currentAuth;
	/// <summary>
	/// Local save hash and last known server save hash; the pair decides the save branch in
	/// InitSystemCoroutine and is persisted under "saveInfo" by SaveCurrentState.
	/// </summary>
	private SaveProgressState saveState = new SaveProgressState();
	internal bool EnqueOnlineSave;

	/// <summary>
	/// Records each upload attempt; HasHash lets the save logic recognise a server hash that came
	/// from one of this client's own saves.
	/// </summary>
	internal SaveTransactions saveTransactions;
	/// <summary>
	/// Own profile, cached by GetMyInfo or replaced by SyncMyInfoRequest; once set, GetMyInfo
	/// returns it without rebuilding.
	/// </summary>
	internal FriendInfo myInfo;
	internal PlayerInfoResponse myPlayerInfo;
	/// <summary>
	/// While this timer runs, a new top-level save waits in SaveProgressCoroutine; finished or
	/// failed saves null it so the next save starts at once.
	/// </summary>
	private RealTimer saveTimer;
	/// <summary>
	/// Current match or duel; null when none. RegisterMultiplayerGameServer, SetOpponentInfo and
	/// PlayGame dereference it without a check.
	/// </summary>
	internal MultiplayerState multiplayerState;
	/// <summary>
	/// Set once the save decision is made or authorization failed; ShowGiftsAndBonusesPopup does
	/// nothing until then, and the wait loops in InitSystemCoroutine also stop on it.
	/// </summary>
	private bool ready;

	public IPaymentService PaymentService
	{
		get { return paymentService; }
		set { paymentService = value; }
	}

    /// <summary>
    /// Transactions not yet accepted by the server; ReportConsume adds failed or offline reports
    /// here and ReportPaymentsCoroutine drains it.
    /// </summary>
    private TransactionContainer transactionContainer = new TransactionContainer();
    /// <summary>
    /// Timers for the next timed income per wealth type; Update only acts on the LIVES entry.
    /// </summary>
    private Dictionary<WealthType, DateTimeTimer> incomeMap = new Dictionary<WealthType, DateTimeTimer>();
	/// <summary>
	/// Created in ManualInit and replaced from prefs in Init or OnCanReadPrefs; ReadPrefs never
	/// returns null, so a failed read gives a fresh default instead.
	/// </summary>
	private ServerSynchronizedWealth playerWealth;
	internal IPaymentService paymentService;

	/// <summary>
	/// The game's listener, set by Init; many members call it without a null check and so need Init
	/// to have run.
	/// </summary>
	private IntegrationCallback callback;
	private bool initialized;
	/// <summary>
	/// Static, so the mass gift offer appears at most once per process even if the instance
	/// changes.
	/// </summary>
	private static bool shownMassGiftRequest = false;

	public bool IsFriendsSupported()
	{
		if (paymentService == null) return false;
		return paymentService.IsFriendsSupported();
	}

	public string GetPartnerCurrencyIcon()
	{
		return PartnerSetup.CurrentPartnerConfig.PartnerCurrencyIcon;
	}

	public string GetPartnerShareIcon()
	{
		if (paymentService == null) return PartnerSetup.CurrentPartnerConfig.PartnerShareIcon;
		return paymentService.GetPartnerShareIcon();
	}

	/// <summary>
	/// Sharing is refused while a game exists and has not ended; otherwise the payment service
	/// decides, so paymentService must be set.
	/// </summary>
	public bool CanShare()
	{
		if (The.gameLogic != null && !The.gameLogic.GameEnded) return false;
		return paymentService.CanShare();
	}

	public bool AutoShare()
	{
		return PartnerSetup.CurrentPartnerConfig.AutoShare;
	}
	public string GetPartnerUrl()
	{
		if (paymentService == null) return string.Empty;
		return paymentService.GetPartnerUrl();
	}

	/// <summary>
	/// When nothing was ever added, the getter returns a new empty list on each call, so items
	/// added through it are not kept; AddGifts creates the backing list instead.
	/// </summary>
	public List<GiftResponse> CurrentGifts {
		get { return currentGifts ?? new List<GiftResponse>(); }
		set { currentGifts = value; }
	}

	/// <summary>
	/// Gives playerWealth a default before prefs are read, so Get and Consume work from the start.
	/// </summary>
	protected override void ManualInit()
	{
		playerWealth = new ServerSynchronizedWealth();
	}

	public bool Ready
	{
		get
		{
			return ready;
		}
		set
		{
			ready = value;
		}
	}

	public AuthData CurrentAuth
	{
		get
		{
			return currentAuth;
		}
		set
		{
			currentAuth = value;
		}
	}

	/// <summary>
	/// Returns the payment service's price text, or an empty string without one; GetItemPriceFloat
	/// below reads the partner config and needs no service.
	/// </summary>
	public string GetItemPrice(ItemType type)
	{
		if (!Session.PaymentServiceExists())
		{
			Debug.Log("Payment Service is null => while getting item price " + type);
			return string.Empty;
		}
		return paymentService.GetItemPrice(type);
	}

	public float GetItemPriceFloat(ItemType type)
	{
		ItemCost itemCost;
		if (PartnerSetup.CurrentPartnerConfig.Prices.TryGetValue(type, out itemCost))
			return itemCost.price;

		Debug.LogWarning("No price for: " + type + " Partner:" + PartnerSetup.Partner);
		return 0;
	}

	private void Awake()
	{
		// Only the instance that wins the singleton registration publishes itself to Session,
		// creates the save log and starts the anchor loop.
		if (RegisterSingleton())
		{
			Session.IntegrationService = this;
			saveTransactions = SaveTransactions.Create();

			StartCoroutine(UpdateAnchors());
		}
	}

	/// <summary>
	/// Refreshes optimized UI anchors every three seconds for the life of the component; the loop
	/// only ends when its coroutines are stopped or the object is destroyed.
	/// </summary>
	private IEnumerator UpdateAnchors()
	{
		while (true)
		{
			yield return new WaitForSeconds(3f);
			UIOptimizedAnchor.OnResize();
		}
		// ReSharper disable once FunctionNeverReturns
	}

	/// <summary>
	/// Replaces the payment component with one created for the given uid. Auth and Ready are
	/// cleared first so InitSystem's wait loop waits for the new service rather than passing at
	/// once; ParseParams runs before Init, and callback must already be set by Init.
	/// </summary>
	public void ReInitPayments(string uid)
	{
		Destroy(GetComponent<AbstractPaymentService>());
		currentAuth = null;
		Ready = false;
		paymentService = PaymentSystemFactory.CreatePaymentService(gameObject, defaultPurchaseCallback, this, uid, true);
		paymentService.ParseParams(uid);
		paymentService.Init(defaultPurchaseCallback, this, uid);
		callback.OnPaymentSystemInit();
		InitSystem();
	}

	/// <summary>
	///  Initialize the payment service and request authorization
	/// </summary>
	/// <param name="aCallback">callback</param>
	public void Init(IntegrationCallback aCallback)
	{
		// Only the master singleton may initialise; other instances log and return without
		// touching state.
		if (!Master)
		{
			Debug.LogError("Called init from non-master IntegrationService");
			return;
		}
		// On a repeat call the existing service is kept: the new listener is bound to it and
		// immediately told that the save is ready, then pending popups are offered.
		if (initialized)
		{
			callback = aCallback;
			paymentService.SetCallback(aCallback);
			aCallback.OnAuthorizationSuccessSaveReady();
			ShowGiftsAndBonusesPopup();
			return;
		}
		// Set before any work, so even a call that fails below counts as done and later calls only
		// rebind.
		initialized = true;
		callback = aCallback;

		Debug.LogWarning("Integration service registered");
		paymentService = PaymentSystemFactory.CreatePaymentService(gameObject, defaultPurchaseCallback, this, string.Empty, false);
		paymentService.ParseParams(string.Empty);
		// Services that cannot read prefs yet get the same two reads later through OnCanReadPrefs.
		if (paymentService.CanReadPrefs())
		{
			playerWealth = ReadPrefs("wealth", ServerSynchronizedWealth.Deserialize);
			transactionContainer = ReadPrefs("wealthTransactions", TransactionContainer.Deserialize);
		}

		// An exception from the service's Init is only logged, so InitSystem still runs and ends
		// in the auth timeout path if no auth arrives.
		try
		{
		    paymentService.Init(defaultPurchaseCallback, this, string.Empty);
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
		callback.OnPaymentSystemInit();
		InitSystem();
	}

	/// <summary>
	/// Called by payment services that can read prefs only later; it replaces the in-memory wealth
	/// and queue with what prefs hold.
	/// </summary>
	public void OnCanReadPrefs()
	{
		playerWealth = ReadPrefs("wealth", ServerSynchronizedWealth.Deserialize);
		transactionContainer = ReadPrefs("wealthTransactions", TransactionContainer.Deserialize);
	}

	/// <summary>
	///     Checks whether the account is associated with partner, returns false if credentials were lost (say after uninstall)
	///     but the user went to partners website
	///     with same uid->same auth info, and repaired the connection.
	/// </summary>
	/// <returns></returns>
	public bool HasLogedInWithPartner()
	{
		// True only when auth info is stored and names a partner other than the current one;
		// InitSystemCoroutine then switches to that partner.
		AuthorizationInfo authInfo = GetAuthorizationInfo();
		if (authInfo == null)
		{
			return false;
		}
		return authInfo.GetPartnerKind() != PartnerSetup.Partner;
	}

	internal AuthorizationInfo GetAuthorizationInfo()
	{
		// This key is not scoped by client uid, unlike the keys built by GetPrefsKeyFor; a missing
		// or empty value yields null.
		string authorizationInfo = PlayerPrefs.GetString("auth_info");
		if (string.IsNullOrEmpty(authorizationInfo))
		{
			return null;
		}
		return AuthorizationInfo.Deserialize(authorizationInfo);
	}

	public void SetAuthorizationInfo(string data)
	{
		PlayerPrefs.SetString("auth_info", data);
	}

	/// <summary>
	/// Throws when no auth exists; the request helpers check currentAuth first and return null
	/// instead, which SendPostRequest treats as nothing to send.
	/// </summary>
	internal void WrapRequest(Request request)
	{
		if (currentAuth == null)
		{
			throw new Exception("Auth is null while wraping request: " + request);
		}
		currentAuth.WrapRequest(request);
	}

	void OnDisable()
	{
		if (!Master) return;
	}

	/// <summary>
	/// A non-empty hash becomes the new local save hash before the three records are written; each
	/// goes to its own uid-scoped key through SaveToPrefs.
	/// </summary>
	public void SaveCurrentState(string hash = "")
	{
		if (!string.IsNullOrEmpty(hash))
		{
			saveState.localSaveHash = hash;
		}
		PintHelper.SaveRandom = GlobalSetup.WealthKey;
		SaveToPrefs("wealth", "playerWealth", playerWealth.Serialize());
		SaveToPrefs("wealthTransactions", "transactionContainer", transactionContainer.Serialize());
		SaveToPrefs("saveInfo", "saveState", saveState.Serialize());
	}

	/// <summary>
	/// A null request or a failed encoding ends the coroutine without calling the callback. On a
	/// transport error the same request is sent once more, and the callback receives it whether the
	/// retry succeeds or not, so callers must handle a failed decode. The coroutine itself ends as
	/// soon as sending starts; results arrive through the callback.
	/// </summary>
	protected IEnumerator SendPostRequest(Request request, Action<WWWRequest> callback)
	{
		if (request == null)
		{
			yield break;
		}

		WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
		if (www == null)
		{
			yield break;
		}
		www.www.Send(request1 =>
		{
			if (request1.exception != null)
			{
				Debug.Log("Failed to process request to " + request.url + " error:" + request1.exception);

				www.www.Send(request2 =>
				{
					if (request2.exception != null)
					{
						Debug.Log("Failed to re-process request to " + request.url + " error:" + request2.exception);
						callback.Invoke(www);
					}
					else
					{
						callback.Invoke(www);
					}
				});
			}
			else
			{
				callback.Invoke(www);
			}
		});
	}

	/// <summary>
	/// Unlike SendPostRequest, a failed encoding calls failed with null. After a first transport
	/// error the request's wwwFallback flag is flipped before the single retry, and only a second
	/// error reaches failed.
	/// </summary>
	public IEnumerator SendPostRequestArray(Request request, List<AbstractRequest> list, Action<WWWRequest> callback, Action<WWWRequest> failed)
	{
		WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPostArray(request, list);
		if (www == null)
		{
			failed.Invoke(null);
			yield break;
		}
		www.www.Send(request1 =>
		{
			if (request1.exception != null)
			{
				request1.wwwFallback = !request1.wwwFallback;
				www.www.Send(request2 =>
				{
					if (request2.exception != null)
					{
						Debug.Log("Failed to process request to " + request.url + " error:" + request2.exception);
						failed.Invoke(www);
					}
					else
					{
						callback.Invoke(www);
					}
				});
			}
			else
			{
				callback.Invoke(www);
			}
		});
	}

	/// <summary>
	/// No retry here: on a transport error the reply is only logged and the callback is not called,
	/// so callers get no result at all.
	/// </summary>
	protected IEnumerator SendPostRequestBytes(Request request, ResponseCallback callback)
	{
		WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
		www.www.Send(request1 =>
		{
			if (request1.exception != null)
			{
				Debug.Log("Failed to process request to " + request.url + " error:" + request1.exception);
			}
			else
			{
				callback.Invoke(www);
			}
		});
		yield break;
	}

	private void SaveToPrefs(string key, string typename, string text)
	{
		// While the game is flagged as hacked nothing is written, so in-memory wealth and queue
		// changes are not persisted.
		if (GameLogic.WasHacked)
		{
			Debug.LogError("Cannot save " + typename + " while hacking");
			return;
		}

	    PintHelper.SaveRandom = GlobalSetup.WealthKey;
		// Text is encrypted only when GlobalSetup.EncryptWealth is set; ReadPrefs decrypts either
		// form through AutoDecryptJson.
		PlayerPrefs.SetString(GetPrefsKeyFor(key), GlobalSetup.EncryptWealth ? Encryption.Encrypt(text) : text);
	}

	public void InitSystem()
	{
		StartCoroutine(InitSystemCoroutine());
	}

    /// <summary>
    /// Waits for authorization, possibly switches partner, loads save hashes and the local save,
    /// then asks the server for its save info and picks one branch: start fresh, load backup, load
    /// the server save, upload local, keep local, or show the merge dialog. Every successful branch
    /// ends by setting Ready and calling OnAuthorizationSuccessSaveReady, directly or through
    /// LoadServerSave or the merge dialog.
    /// </summary>
    private IEnumerator InitSystemCoroutine()
    {
        var authTimeout = new RealTimer(paymentService.GetAuthTimeout());
        // Stops when the payment service's timeout passes, auth arrives, or Ready was set some
        // other way.
        while ((!authTimeout.IsEnded() && (currentAuth == null && !ready)))
        {
            yield return null;
        }
		// Stored auth from another partner wins: auth is dropped, the payment system is switched,
		// and the same wait runs again against the new service.
		if (HasLogedInWithPartner())
		{
			currentAuth = null;
			SwitchPaymentSystem(GetAuthorizationInfo().GetPartnerKind());
			authTimeout = new RealTimer(paymentService.GetAuthTimeout());
			while ((!authTimeout.IsEnded() && (currentAuth == null && !ready)))
			{
				yield return null;
			}
		}

		// Read only now, after any partner switch, because its prefs key includes the client uid
		// the current payment service reports.
		saveState = ReadPrefs("saveInfo", SaveProgressState.Deserialize);

		// Without auth, and with auth required, the coroutine ends here; Ready is still set so
		// code waiting on it can continue.
		if (currentAuth == null && !PartnerSetup.CurrentPartnerConfig.AuthDisabled)
		{
			Session.Log(Localization.Get("ServerAuthorizationFailed"));
			Ready = true;
			callback.OnConnectionFailed("Failed to authorize");
			StatisticCollector.Error(LogType.Warning, "FailedToAuthorize");
			yield break;
		}

		StatisticCollector.PlayerAuthorized(currentAuth, saveState, playerWealth.Get(WealthType.RUBIES), paymentService.GetPartnerName());

		// HasSave is checked before the local save is loaded below, so OnFirstRun only fires for a
		// device without any save.
		if (!SessionPlayer.HasSave())
		{
			paymentService.OnFirstRun();
		}

		SessionPlayer localProgress = null;
		string localDescription = string.Empty;
		try
		{
			localProgress = Session.LoadSave(true);
			localDescription = SessionPlayer.LoadDescription(string.Empty);
			// No local progress means no local hash, so the decision below treats the client as
			// having no save.
			if (localProgress == null)
			{
				Session.Log("SAVE: Clearing local save");
				saveState.localSaveHash = null;
			}
		}
		catch (InvalidSaveException e)
		{
			Debug.LogError(e);
			Session.ShowMessageBox(Localization.Get(e.error));
			// A broken local save counts as no local save, and the flag makes the no-save branches
			// below and in LoadServerSave turn to the backup instead of starting fresh.
			localSaveBroken = true;
			saveState.localSaveHash = null;
		}

		// Queued wealth transactions are only reported when the server is used at all.
		if (!PartnerSetup.CurrentPartnerConfig.AuthDisabled)
		{
			StartCoroutine(ReportPaymentsCoroutine());
		}

		// Without server auth, the local save is used as is and the server comparison is skipped.
		if (PartnerSetup.CurrentPartnerConfig.AuthDisabled)
		{
			LoadLocalSave();
			callback.OnAuthorizationSuccessSaveReady();
			yield break;
		}

		// Falls back to the description packed from the loaded progress when no stored description
		// exists.
		if (localDescription == null && localProgress != null)
		{
			localDescription = localProgress.GetPackedNiceDescription();
		}

		// Branches by the two hashes in saveState and the server's hash. With local L, last known
		// server K and server S: no L and no S starts fresh, no L loads S, L equal K with S
		// different loads S, L different from K with S equal K uploads local, all equal keeps
		// local, and L, K and S all different opens the merge dialog.
		StartCoroutine(SendPostRequest(SaveInfoRequest(),
			request =>
			{
				try
				{
					SaveLogInfo remoteSaveInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request);
					string bad_reason;
					string remoteHash = remoteSaveInfo.saveHash;
					// A save format this client cannot read is treated as no server save at all.
					if (!SessionPlayer.IsValidSaveVersion(remoteSaveInfo.format, out bad_reason))
					{
						StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "invalid_save_version");
						remoteSaveInfo = null;
					}

					Debug.LogWarning("SAVE: remoteSaveInfo (hash): " + remoteSaveInfo);
					Debug.LogWarning("SAVE: localSaveHash:" + saveState.localSaveHash);

					// client has no save at all
					if (string.IsNullOrEmpty(saveState.localSaveHash) && remoteSaveInfo == null)
					{
						// Nothing usable locally or remotely: a broken local save goes to the
						// backup, otherwise the game starts from scratch.
						if (localSaveBroken)
						{
							StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "local_save_broken");
							Session.Log("SAVE: Local save is broken and no remote save, lets try to load backup");

							callback.OnLoadFromBackup();
						}
						else
						{
							Session.Log("SAVE: No saves at all, start from scrach");
							StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "no_both_saves");
							LoadLocalSave();
							callback.OnAuthorizationSuccessSaveReady();
						}
					}
					else if (string.IsNullOrEmpty(saveState.localSaveHash) && remoteSaveInfo != null)
					{
						Session.Log("SAVE: No local save - try to load Server save");
						StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "no_local_save");
						LoadServerSave(remoteSaveInfo);
					}
					else
					{
						// local save is been created before - check for other conditions
						if (remoteSaveInfo != null && (remoteSaveInfo.saveHash == "overwrite" || !HasLocalProgress && HasRemoteProgress(remoteSaveInfo)))
						{
							if (remoteSaveInfo.saveHash == "overwrite")
							{
								Session.Log("SAVE: Server->Local (overwrite)");
							}
							else
							{
								Session.Log("SAVE: Server->Local");

								saveTransactions.LogTransactions();

								// A server hash that this client itself produced in an earlier
								// upload is treated as older than the local progress, so the local
								// save is kept and no download happens.
								if (saveTransactions.HasHash(remoteHash))
								{
									//If we our save server is older, that certain transaction, forget about it
									Session.Log("SAVE: Server has old save - ignore it");
									StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "server_bug");
									Ready = true;
									callback.OnAuthorizationSuccessSaveReady();
									return;
								}

							}
							StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "has_remote_progress");
							LoadServerSave(remoteSaveInfo);
						}
						else
						{
							// local save hash is equal or great than remote save hash, 
							// means that there is no server save or that local save is actually more fresh
							if (remoteSaveInfo == null || saveState.remoteSaveHash != saveState.localSaveHash && remoteSaveInfo.saveHash == saveState.remoteSaveHash)
							{
								Debug.Log("SAVE: Local->Server");
								Session.LoadSave(true);
								Session.SaveToServer(remoteSaveInfo == null, false, false);
								StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "save_local_progress");
								Ready = true;
								callback.OnAuthorizationSuccessSaveReady();
							}
							else if (!HasRemoteProgress(remoteSaveInfo))
							{
								Debug.Log("SAVE: Use Local save (no newer save on server)");
								StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "no_changes");
								LoadLocalSave();
								callback.OnAuthorizationSuccessSaveReady();
							}
							else if (HasLocalProgress && HasRemoteProgress(remoteSaveInfo))
							{
								StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "merge_dialog");
								Debug.LogError("SAVE: Local save hash: " + saveState.localSaveHash + "(" + localDescription
								               + ") Remote server hash: " + remoteSaveInfo.saveHash + " (" + remoteSaveInfo.description + ") last known server hash: " + saveState.remoteSaveHash);
								ShowMergeDialog(localProgress, localDescription, remoteSaveInfo);
							}
							else
							{
								StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, remoteHash, localDescription, "unknown_case");
								Session.LogError("SAVE: Unknown case");
							}
						}
					}
				}
				catch (Error e)
				{
					// The server has no save yet; the local save is used and it is uploaded later
					// by the normal save flow.
					if (e.error == "NoSavesFound")
					{
						Ready = true;
						StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, string.Empty, localDescription, "no_remote_save");
						callback.OnAuthorizationSuccessSaveReady();
					}
					else
					{
						Debug.LogError("SAVE: Error while checking current save info:" + e);
						Ready = true;
						callback.OnAuthorizationSuccessSaveReady();
					}
				}
				catch (Exception e)
				{
					Debug.LogError("SAVE: Exception:" + e);
					Ready = true;
					throw;
				}
			}));
	}

	/// <summary>
	/// Replaces the friend list with the server's list through UpdateFriends; decode errors are
	/// rethrown out of the callback.
	/// </summary>
	public void StartFriendsRequest()
	{
		StartCoroutine(SendPostRequest(GetGetFriendsRequest(),
			request =>
			{
				try
				{
					GetFriendsResponse friendsResponse = WWWRequestEncoder.DecodeResponse<GetFriendsResponse>(request);
					foreach (FriendInfo friendInfo in friendsResponse.friends)
					{
						Debug.Log("Friend:" + friendInfo);
					}

					UpdateFriends(friendsResponse.friends);
				}
				catch (Exception)
				{
					throw;
				}
			}));
	}

	/// <summary>
	/// The gift timer restarts right after the request starts, without waiting for the reply.
	/// GetGiftRequest does not check currentAuth, so without auth WrapRequest throws before
	/// anything is sent.
	/// </summary>
	public void GiveGiftRequest(List<FriendInfo> friends, GiftType giftType)
	{
		StartCoroutine(SendPostRequest(GetGiftRequest(friends, giftType), request =>
		{
		}));
		Debug.Log("AFTER GIFT SENT: " + RubySetup.GiftsInterval);
		LoginData.giftTimer = new Timer(RubySetup.GiftsInterval);
	}


	/// <summary>
	/// Any non-null reply marks that friend info was received once; the caller's action gets the
	/// decoded reply, while a server Error is only logged and the action is skipped.
	/// </summary>
	public void GetFriendInfo(FriendInfo friend, Action<FriendInfoResponse> responseCallback)
	{
		Debug.Log("Requesting info response for friend: " + friend + " " + paymentService.GetPartnerName());
		StartCoroutine(SendPostRequest(GetGetFriendInfoRequest(friend.uid, paymentService.GetPartnerName()), request =>
		{
			try
			{
				FriendInfoResponse friendInfoResponse = WWWRequestEncoder.DecodeResponse<FriendInfoResponse>(request);
				if (friendInfoResponse != null)
				{
					GotAtLeastOneFriendInfo = true;
				}
				responseCallback.Invoke(friendInfoResponse);
			}
			catch (Error e)
			{
				Debug.LogError("Failed to receive friend info: " + friend + " error:" + e);
			}
		}));
	}

	private Request GetGetFriendInfoRequest(string uid, string source)
	{
		if (currentAuth == null) return null;
		var request = new GetFriendInfoRequest(uid, source);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// A completed bonus joins the queue and the popup check runs; the page hosting the player is
	/// told "OK" in every case that decodes.
	/// </summary>
	public void ReportBonus(string bonusId)
	{
		StartCoroutine(SendPostRequest(GetBonusRequest(bonusId), www =>
		{
			var bonus = WWWRequestEncoder.DecodeResponse<BonusResponse>(www);
			if (bonus.completed)
			{
				LoginData.bonuses.Add(bonus);
				ShowGiftsAndBonusesPopup();
			}
			ReportBonusResponse();
		}));
	}

	private Request CreateDuelRequest(string friendUid)
	{
		if (currentAuth == null) return null;
		Debug.LogWarning("Sending request to id: " + friendUid);
		var request = new DuelRequest(friendUid, GlobalSetup.NetworkProtocolVersion);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// On success the friend's uid is stored in the GUI as the pending duel opponent; any other
	/// reply is only logged.
	/// </summary>
	public void CreateDuel(string friendUid)
	{
		StartCoroutine(SendPostRequest(CreateDuelRequest(friendUid), request =>
		{
			if (WWWRequestEncoder.DecodeResponse<DuelCreateResponse>(request).success)
			{
				Debug.Log("Duel created with friend: " + friendUid);
				GuiBase.SetDuelFriendUid(friendUid);
			}
			else
			{
				Debug.LogWarning("Problem with Duel response" + request);
			}
		}));
	}

	private Request GetDuelInvite()
	{
		if (currentAuth == null) return null;
		var request = new DuelGetInvite();
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Shares its name with the private builder above and with the public DuelGetInvite; this
	/// overload sends the request and passes the decoded invite on, logging a server Error instead.
	/// </summary>
	public void GetDuelInvite(Action<DuelInvite> action)
	{
		StartCoroutine(SendPostRequest(GetDuelInvite(), request =>
		{
			try
			{
				action.Invoke(WWWRequestEncoder.DecodeResponse<DuelInvite>(request));
			}
			catch (Error e)
			{
				Debug.LogError("Failed to get duel invite, error:" + e);
			}
		}));
	}

	private Request DuelAccept()
	{
		if (currentAuth == null) return null;
		var duelAccept = new DuelAccept(GlobalSetup.NetworkProtocolVersion);
		WrapRequest(duelAccept);
		return duelAccept;
	}

	/// <summary>
	/// Once the accept is sent, the duel is started with the inviter's uid kept by GuiBase; the uid
	/// is read as StartDuel's argument before it is cleared.
	/// </summary>
	public void AcceptDuelRequest()
	{
		StartCoroutine(SendPostRequest(DuelAccept(), request =>
		{
			Debug.Log("Sent duel accept");
			StartDuel(GuiBase.duelInvitationFriendUid);
			GuiBase.SetDuelInvitationFriendUid(null);
		}));
	}

	private Request DuelStart()
	{
		if (currentAuth == null) return null;
		var duelStart = new DuelStart();
		WrapRequest(duelStart);
		return duelStart;
	}

	public void DuelStartRequest(Action<WWWRequest> callback)
	{
		StartCoroutine(SendPostRequest(DuelStart(), callback));
	}

	/// <summary>
	/// Both sides of an accepted duel ask for its game, whose host the server names, and pick their race.
	/// </summary>
	public void StartDuel(string friendUid)
	{
		DuelStartRequest(request =>
		{
			LobbyStatus lobbyStatus;
			try
			{
				lobbyStatus = WWWRequestEncoder.DecodeResponse<LobbyStatus>(request);
			}
			catch (Error e)
			{
				Debug.LogError("Failed to start duel, error:" + e);
				return;
			}
			// WaitDuel replaces multiplayerState, so it must come before gameId and the opponent
			// are written into the new state.
			WaitDuel(The.Multiplayer);
			multiplayerState.gameId = lobbyStatus.gameId;
			// The host's race pick sets the scene of this new level.
			Session.CurrentLevel = new LevelConfig();
			SetOpponentInfo(friendUid);
			GuiBase.DuelPickRacePopup(friendUid, lobbyStatus.gameId, lobbyStatus.isHost);
		});
	}

	private Request DuelDeny()
	{
		if (currentAuth == null) return null;
		var duelDeny = new DuelDeny();
		WrapRequest(duelDeny);
		return duelDeny;
	}

	/// <summary>
	/// Clears the pending invitation once the deny is sent; the reply content is ignored.
	/// </summary>
	public void DuelDenyRequest()
	{
		StartCoroutine(SendPostRequest(DuelDeny(), request =>
		{
			Debug.Log("Sent duel deny");
			GuiBase.SetDuelInvitationFriendUid(null);
		}));
	}

	private Request DuelFinish()
	{
		if (currentAuth == null) return null;
		var request = new DuelFinish();
		WrapRequest(request);
		return request;
	}

	public void DuelFinishRequest()
	{
		StartCoroutine(SendPostRequest(DuelFinish(), request => Debug.Log("Sent duel finish")));
	}

	private Request DuelCancel()
	{
		if (currentAuth == null) return null;
		var request = new DuelCancel();
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Clears the pending duel opponent once the cancel is sent.
	/// </summary>
	public void DuelCancelRequest()
	{
		StartCoroutine(SendPostRequest(DuelCancel(), request =>
		{
			Debug.Log("Sent duel cancel");
			GuiBase.SetDuelFriendUid(null);
		}));
	}

	/// <summary>
	/// The bonus leaves the queue only when ApplyBonusOnStartup reports it applied; otherwise it
	/// stays queued and is offered again on the next check.
	/// </summary>
	private static void OnCollectBonusResponse(BonusResponse bonusResponse)
	{
		if (ApplyBonusOnStartup(bonusResponse))
		{
			Session.IntegrationService.LoginData.bonuses.Remove(bonusResponse);
		}
	}

	/// <summary>
	/// Shows at most one popup per call, in the order bonuses, gifts, then the mass gift offer, and
	/// only outside a running game once Ready is set. Each popup's close action resets
	/// shownGiftPopup and calls this again, so the queues are drained one popup at a time.
	/// </summary>
	internal void ShowGiftsAndBonusesPopup(IngamePopup prevPopupTransform = null)
	{
		if (!Ready)
		{
			Debug.Log("ShowGiftsAndBonusesPopup not ready");
			return;
		}

		Action recheckGiftsAndBonuses = () =>
		{
			shownGiftPopup = false;
			ShowGiftsAndBonusesPopup();
		};


		if (The.gameLogic == null || !The.gameLogic.GameStarted)
		{
			if (Session.IntegrationService.LoginData.bonuses.Count > 0)
			{
				Debug.Log("Found bonuses:");
				Debug.Log(Session.IntegrationService.LoginData.bonuses.Count);
				foreach (var bonus in Session.IntegrationService.LoginData.bonuses)
				{
					Debug.Log("Bonus: " + bonus);
				}
				// Only the first queued bonus is handled; a bonus type outside the cases below
				// shows nothing and stays first, which keeps gifts from being shown.
				BonusResponse bonusResponse = Session.IntegrationService.LoginData.bonuses[0];
				switch (bonusResponse.bonusType)
				{
					// The chained daily bonus is taken off the queue at once and applied only when
					// the popup's action runs.
					case BonusType.PER_DAY_CHAINED:
						shownGiftPopup = true;
						GuiBase.ShowDailyPopup(bonusResponse,
							() =>
							{
								OnCollectBonusResponse(bonusResponse);
								recheckGiftsAndBonuses.Invoke();
							});
						Session.IntegrationService.LoginData.bonuses.Remove(bonusResponse);
						break;
					case BonusType.PER_DAY:
					case BonusType.ONE_TIME:
					case BonusType.REFERRAL:
					case BonusType.VIP:
						ShowPopupAndApplyBonus(recheckGiftsAndBonuses, bonusResponse);
						break;
				}
			}
			else if (CurrentGifts.Count > 0)
			{
				// Gifts are shown oldest first and removed as soon as their popup opens.
				GiftResponse giftResponse = CurrentGifts[0];
				shownGiftPopup = true;
				GuiBase.ShowReceivedGiftPopup(giftResponse, recheckGiftsAndBonuses);
				Session.IntegrationService.CurrentGifts.RemoveAt(0);
			}
			else if (LoginData.CanGiftsBeSentNow && !shownMassGiftRequest)
			{
				shownMassGiftRequest = true;
				shownGiftPopup = true;
                GuiBase.SendMassGift(recheckGiftsAndBonuses);
			}
		}
	}

	/// <summary>
	/// Ruby bonuses are removed from the queue without being applied here; the other listed reward
	/// types are applied through OnCollectBonusResponse as the popup opens, not when it closes.
	/// Reward types not listed show nothing.
	/// </summary>
	private void ShowPopupAndApplyBonus(Action recheckGiftsAndBonuses, BonusResponse bonusResponse)
	{
		switch (bonusResponse.rewardType)
		{
			case RewardType.RUBIES:
				shownGiftPopup = true;
				GuiBase.ShowBonusRubyPopup(bonusResponse, recheckGiftsAndBonuses);
				Session.IntegrationService.LoginData.bonuses.Remove(bonusResponse);
				break;
			case RewardType.STARS:
				shownGiftPopup = true;
				GuiBase.ShowBonusStarsPopup(bonusResponse, recheckGiftsAndBonuses);
				OnCollectBonusResponse(bonusResponse);
				break;
			case RewardType.GOLD:
				shownGiftPopup = true;
				GuiBase.ShowBonusGoldPopup(bonusResponse, recheckGiftsAndBonuses);
				OnCollectBonusResponse(bonusResponse);
				break;
			case RewardType.LIFE:
				shownGiftPopup = true;
				GuiBase.ShowBonusLifePopup(bonusResponse, recheckGiftsAndBonuses);
				OnCollectBonusResponse(bonusResponse);
				break;
			case RewardType.ITEM:
				shownGiftPopup = true;
				GuiBase.ShowBonusArtifactPopup(bonusResponse, recheckGiftsAndBonuses);
				OnCollectBonusResponse(bonusResponse);
				break;
		}
	}

	public void ReportBonusResponse()
	{
		// Runs script in the web page hosting the player.
		Application.ExternalEval("ReportBonusResponse(\"OK\");");
	}

	/// <summary>
	/// Set when the local save throws InvalidSaveException; it sends no-save and failed server
	/// loads to the backup instead of starting fresh.
	/// </summary>
	bool localSaveBroken;

	private Request GetBonusRequest(string bonusId)
	{
		if (currentAuth == null) return null;
		var request = new BonusRequest(bonusId);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Collects uids in list order and uses the payment service's partner name as the source;
	/// unlike most builders it has no auth check.
	/// </summary>
	private Request GetGiftRequest(List<FriendInfo> friends, GiftType giftType)
	{
		var friendUids = new List<string>();
		foreach (var friendInfo in friends)
		{
			friendUids.Add(friendInfo.uid);
		}
		var request = new GiftRequest(friendUids, PaymentService.GetPartnerName(), giftType);
		WrapRequest(request);
		return request;
	}

	private Request GetGetFriendsRequest()
	{
		if (currentAuth == null) return null;
		var request = new GetFriendsRequest();
		WrapRequest(request);
		return request;
	}

    public void ShowMergeDialog(SessionPlayer localProgress, string localDescr, SaveLogInfo remoteSaveInfo)
    {
        StartCoroutine(ShowMergeDialogCoroutine(localProgress, localDescr, remoteSaveInfo));
    }

    /// <summary>
    /// Waits for any scene load, switches to the main menu, then shows the dialog with Button1 for
    /// the local save and Button2 for the server save. The server label shows the raw remote
    /// description only in developer builds until the save bytes arrive. If the downloaded save's
    /// plain text equals the local one, the dialog resolves as local by itself; otherwise a click
    /// decides.
    /// </summary>
    private IEnumerator ShowMergeDialogCoroutine(SessionPlayer localProgress, string localDescr, SaveLogInfo remoteSaveInfo)
    {
        Debug.Log("MergeDialog start");

        while (!Session.IsSceneLoaded())
        {
            yield return null;
        }

        if (Session.GetCurrentScene() != "MainMenu")
        {
            Debug.Log("MergeDialog Load main menu");

            Session.LoadScene("MainMenu");
        }

        // LoadScene may finish on a later frame, so the loaded level name is polled every frame.
        while (Application.loadedLevelName != "MainMenu")
        {
            Debug.Log("MergeDialog wait for MainMenu");

            yield return null;
        }

        Debug.Log("MergeDialog show");

        Transform popup = NGUITools.AddChild(GuiBase.PanelCenter, MergeDialog).transform;
        popup.localPosition = new Vector3(0, 0, -100f);
        popup.FindChild("Button1").FindChild("Label").GetComponent<UILabel>().text = localProgress.GetNiceDescription(SessionPlayer.GetDescriptionFromText(localDescr));
        popup.FindChild("Button2").FindChild("Label").GetComponent<UILabel>().text = GlobalSetup.Developer ? remoteSaveInfo.description : Localization.Get("Loading");

        SessionPlayer serverProgress = null;
        StartCoroutine(SendPostRequestBytes(LoadSaveRequest(), responseData =>
        {
            string localSaveHash;
            string localSaveText = localProgress.GetSaveTextAndHash(out localSaveHash);
            string localPlainSatceText = localProgress.GetPlainSaceText();
            Debug.LogError("SAVE: Real local save hash = "+localSaveHash+". Text = "+localPlainSatceText + "\nProtected text: " + localSaveText);
            // Returns null when the bytes cannot be read as a save for the expected hash; the
            // label and the auto merge are then skipped.
            serverProgress = SessionPlayer.LoadProgressFromBytes(remoteSaveInfo.saveHash, responseData.www.ResponseBytes());
            if (serverProgress != null)
            {
                string serverSaveHash;
                string serverSaveText = serverProgress.GetSaveTextAndHash(out serverSaveHash);
                string serverPlainSatceText = serverProgress.GetPlainSaceText();
                Debug.LogError("SAVE: Real server save hash = " + serverSaveHash + ". Plain Text = " + serverPlainSatceText + "\nProtected text: " + serverSaveText);
                popup.FindChild("Button2").FindChild("Label").GetComponent<UILabel>().text = serverProgress.GetNiceDescription(SessionPlayer.GetDescriptionFromText(remoteSaveInfo.description));

                // Plain save text is compared rather than hashes, so identical progress resolves
                // without asking the player.
                if (localPlainSatceText == serverPlainSatceText)
                {
                    Debug.LogError("SAVE: Auto merge because of equal hash");
                    ResolveMergeDialogAsLocal(remoteSaveInfo, popup);
                }
            }
        }));
        // Handlers are attached after the download starts; whichever resolves first destroys the
        // popup.
        UIEventListener.Get(popup.FindChild("Button1").gameObject).onClick = delegate
        {
            ResolveMergeDialogAsLocal(remoteSaveInfo, popup);
        };
        UIEventListener.Get(popup.FindChild("Button2").gameObject).onClick = delegate
        {
            ResolveMergeDialogAsServer(remoteSaveInfo, popup);
        };
    }

	/// <summary>
	/// Ready and the success callback come here, before the server save has been downloaded;
	/// LoadServerSave reports again from its own response handler.
	/// </summary>
	private void ResolveMergeDialogAsServer(SaveLogInfo remoteSaveInfo, Transform popup)
	{
		LoadServerSave(remoteSaveInfo);
		Ready = true;
		callback.OnAuthorizationSuccessSaveReady();

		NGUITools.DestroyImmediate(popup.gameObject);
	}

	/// <summary>
	/// The local save is uploaded on top of the server save the player declined.
	/// </summary>
	private void ResolveMergeDialogAsLocal(SaveLogInfo remoteSaveInfo, Transform popup)
	{
		UseLocalSave(remoteSaveInfo);
		Ready = true;
		callback.OnAuthorizationSuccessSaveReady();

		NGUITools.DestroyImmediate(popup.gameObject);
	}

	/// <summary>
	/// Recording the server hash as last known first means later saves send it as lastSaveHash, and
	/// the local save then counts as newer than the server.
	/// </summary>
	private void UseLocalSave(SaveLogInfo remoteSaveInfo)
	{
		saveState.remoteSaveHash = remoteSaveInfo.saveHash;
		Session.LoadSave(false);
		Session.SaveToServer(true, false, false);
		Ready = true;
	}

	/// <summary>
	/// Without auth it returns with no callback. The server hash is recorded even when the bytes
	/// cannot be read. A readable save becomes the session save and is written locally; an
	/// unreadable one falls back to the backup or a fresh start; an exception falls back to the
	/// backup or re-uploads the local save. A null remoteSaveInfo, which LoginCoroutine can pass,
	/// fails inside the try and takes the exception path.
	/// </summary>
	private void LoadServerSave(SaveLogInfo remoteSaveInfo)
	{
		Request request = LoadSaveRequest();
		if (request == null)
		{
			Debug.Log("loadSaveRequest == null");
			return;
		}
		StartCoroutine(SendPostRequestBytes(request, responseData =>
		{
			Debug.Log("SAVE: LoadServerSave");
			try
			{
				SessionPlayer progress = SessionPlayer.LoadProgressFromBytes(remoteSaveInfo.saveHash, responseData.www.ResponseBytes());

				saveState.remoteSaveHash = remoteSaveInfo.saveHash;
				if (progress != null)
				{
					Session.Save = progress;
					Session.Log("SAVE: Server->Local");
					progress.SaveProgress(false, false, true, false, true);
					Ready = true;
					callback.OnAuthorizationSuccessSaveReady();
				}
				else
				{
					Ready = true;
					if (localSaveBroken)
					{
						callback.OnLoadFromBackup();
					}
					else
					{
						Session.Log("SAVE: No Server and Local save");
						SessionPlayer.DeleteLocalProgress();
						callback.OnAuthorizationSuccessSaveReady();
					}
				}
			}
			catch (Exception error)
			{
				Ready = true;
				if (localSaveBroken)
				{
					Debug.LogError("SAVE: Loading from backup. Exception while reading save from server:" + error);
					callback.OnLoadFromBackup();
				}
				else
				{
					Debug.LogError("SAVE: Loading local progress, since server progress is broken:" + error);
					Session.LoadSave(false);
					Session.SaveToServer(true, false, false);
					callback.OnAuthorizationSuccessSaveReady();
				}
			}
		}));
	}

	/// <summary>
	/// True when the server moved since the last sync. Example: known A, server B gives true.
	/// </summary>
	private bool HasRemoteProgress(SaveLogInfo remoteSaveInfo)
	{
		return remoteSaveInfo.saveHash != saveState.remoteSaveHash;
	}

	/// <summary>
	/// True when the local save changed since the last sync. Example: local C, known A gives true.
	/// </summary>
	private bool HasLocalProgress
	{
		get { return saveState.localSaveHash != saveState.remoteSaveHash; }
	}

	/// <summary>
	/// Zero when no match is running; PlayGame updates it from each lobby poll.
	/// </summary>
	public long QueueSize
	{
		get
		{
			return multiplayerState != null ? multiplayerState.queueSize : 0;
		}
	}

	/// <summary>
	/// The local save is already loaded by Session.LoadSave in InitSystemCoroutine, so only Ready
	/// is left to set.
	/// </summary>
	private void LoadLocalSave()
	{
		Ready = true;
	}

	private Request LoadSaveRequest()
	{
		if (currentAuth == null) return null;
		var request = new LoadSaveRequest();
		WrapRequest(request);
		return request;
	}

	
	/// <summary>
	/// Tries the uid-scoped key, then the bare key, decrypts automatically and decodes. Every
	/// failure yields a new T, never null: empty text, a FormatException, a decoder exception, a
	/// null result, or a save that trips the hacking check. When that check was clean before this
	/// decode, the hacking flag is cleared again, so a bad prefs value only resets this record.
	/// </summary>
	private T ReadPrefs<T>(string key, Func<string, T> decoder) where T : new()
	{
		string saveText;
		try
		{
			string prefsKey = GetPrefsKeyFor(key);
			string simpleString = PlayerPrefs.GetString(prefsKey);

			if (string.IsNullOrEmpty(simpleString))
			{
				simpleString = PlayerPrefs.GetString(key, null);
			}

			saveText = Encryption.AutoDecryptJson(simpleString);
			if (saveText == null)
			{
				return new T();
			}
		}
		catch (FormatException e)
		{
			Debug.Log("Wrong Prefs format " + e + " for key:" + key);
			return new T();
		}


        PintHelper.SaveRandom = GlobalSetup.WealthKey;
	    // Hacking checks are switched on for the decode so PintHelper.WasHacked reflects this
	    // read.
	    PintHelper.CheckSave = true;
	    try
		{
		    bool lastWasHacked = PintHelper.WasHacked;
			T walth = decoder.Invoke(saveText);
		
			if (walth == null || PintHelper.WasHacked)
			{
				if (!lastWasHacked && PintHelper.WasHacked)
				{
                    PintHelper.ClearHacking();
				}
				 return new T();
			}
			return walth;
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
            PintHelper.ClearPath();
			
			return new T();
		}
	}

	/// <summary>
	/// Suffixes the client uid, so each account on a device has its own records. Example: "wealth"
	/// with uid 123 gives "wealth123"; without a payment service the uid is empty and the bare key
	/// is used.
	/// </summary>
	internal static string GetPrefsKeyFor(string key)
	{
		return string.Format("{0}{1}", key, Session.IntegrationService.GetClientUid());
	}

	/// <summary>
	/// Every ten seconds, when the queue is not empty and the network is reachable, sends a
	/// snapshot of the queue. On success exactly the sent transactions are removed and state is
	/// saved, so ones added during the send stay for the next round.
	/// </summary>
	private IEnumerator ReportPaymentsCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(10);
			if (transactionContainer.transactionQueue.Count == 0)
			{
				continue;
			}
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				continue;
			}

			// The copy lets the queue change while the request is in flight and fixes which
			// entries the success handler removes.
			List<AbstractRequest> transactionsCopy = new List<AbstractRequest>();
			foreach (var transaction in transactionContainer.transactionQueue)
			{
				transactionsCopy.Add(transaction);
			}

			ReportTransactionsRequest request = GetReportTransactionsRequest(transactionsCopy);

			yield return StartCoroutine(SendPostRequestArray(request,
				transactionsCopy,
				wwwRequest =>
				{
					foreach (var transaction in transactionsCopy)
					{
						transactionContainer.transactionQueue.Remove((Transaction) transaction);
					}

					SaveCurrentState();
				},
				wwwRequest => { Debug.LogError("Request:" + wwwRequest + " error: [" + wwwRequest.www.exception + "]"); }));
		}
		// ReSharper disable once FunctionNeverReturns
	}

	private ReportTransactionsRequest GetReportTransactionsRequest(List<AbstractRequest> transactionsCopy)
	{
		if (currentAuth == null) return null;
		var request = new ReportTransactionsRequest(transactionsCopy);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Online, the single transaction is sent at once and successCallback runs only on server
	/// success; a failed send, or no network at all, queues it (when allowQueue) and persists the
	/// queue so ReportPaymentsCoroutine retries. Value is signed: Consume reports negative amounts,
	/// Add positive ones.
	/// </summary>
	public void ReportConsume(WealthType resourceType, int value, int balance, TransactionType txType, Action successCallback = null, bool allowQueue = true)
	{
		var transaction = new Transaction(resourceType, value, balance, txType);
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			var list = new List<AbstractRequest>();
			list.Add(transaction);
			ReportTransactionsRequest request = GetReportTransactionsRequest(list);
			StartCoroutine(SendPostRequestArray(request, list, wwwRequest =>
			{
				if (successCallback != null)
				{
					successCallback.Invoke();
				}
			}, wwwRequest =>
			{
				if (allowQueue)
				{
					transactionContainer.transactionQueue.Add(transaction);
					Session.IntegrationService.SaveCurrentState();
				}
			}));
		}
		else
		{
			if (allowQueue)
			{
				transactionContainer.transactionQueue.Add(transaction);
				Session.IntegrationService.SaveCurrentState();
			}
		}
	}


	public bool Fits(WealthType resourceType, int value)
	{
		if (playerWealth.Fits(resourceType, value))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rejects zero or negative amounts and a missing wealth record. When playerWealth.Consume
	/// accepts, the change is pushed to the session player (rubies only), the payment service,
	/// statistics, the server report and the UI, always as a negative delta with the new balance.
	/// Example: 50 rubies, consume 20 reports -20 with balance 30.
	/// </summary>
	public bool Consume(WealthType resourceType, int value, TransactionType txType)
	{
		if (value <= 0) return false;
		if (playerWealth == null)
		{
			Debug.LogWarning("Player walth is null, while consuming " + resourceType + ": " + value);
			return false;
		}

		if (playerWealth.Consume(resourceType, value, txType))
		{
			if (resourceType == WealthType.RUBIES)
			{
				if (Session.sessionPlayer != null)
				{
					Session.sessionPlayer.OnRubiesConsumed(value);
				}
			}
			paymentService.OnWealthChanged(resourceType, playerWealth.Get(resourceType), -value, txType, DateTime.UtcNow);
			StatisticCollector.ReportConsume(resourceType, -value, playerWealth.Get(resourceType), txType);
			ReportConsume(resourceType, -value, playerWealth.Get(resourceType), txType);
			OnRubiesChanged();
			return true;
		}
		return false;
	}

	public DateTime LastHeartIncrease
	{
		get { return playerWealth.LastHeartIncrease; }
		set { playerWealth.LastHeartIncrease = value; }
	}

	public int Get(WealthType resourceType)
	{
		if (playerWealth == null)
		{
			Debug.LogWarning("playerWealth = null, while Getting " + resourceType);
			return 0;
		}
		return playerWealth.Get(resourceType);
	}

	public void RemoveEnchant(WealthType itemType)
	{
		playerWealth.RemoveEnchant(itemType);
		OnRubiesChanged();
	}

	public void GiveEnchant(WealthType itemType)
	{
		// The enchant is reported as amount 1 and balance 1 with the PurchaseLives transaction
		// type.
		playerWealth.GiveEnchant(itemType);
		ReportConsume(itemType, 1, 1, TransactionType.PurchaseLives);
		OnRubiesChanged();
	}

	public bool HasEnchant(WealthType itemType)
	{
		if (playerWealth == null)
		{
			Debug.LogWarning("playerWealth = null, while checking Enchant " + itemType);
			return false;
		}
		return playerWealth.HasEnchant(itemType);
	}

	/// <summary>
	/// Lives are capped at RubySetup.MaxLives, so 12 with a cap of 5 stores 5. Premium account is
	/// an enchant: any positive amount grants it, zero or less removes it. Nothing is reported to
	/// the server here.
	/// </summary>
	public void Set(WealthType resourceType, int amount)
	{
		if (resourceType == WealthType.LIVES)
		{
			amount = Math.Min(amount, RubySetup.MaxLives);
		}
		if (resourceType == WealthType.PREMIUM_ACCOUNT)
		{
			if (amount > 0)
			{
				playerWealth.GiveEnchant(WealthType.PREMIUM_ACCOUNT);
			}
			else
			{
				playerWealth.RemoveEnchant(WealthType.PREMIUM_ACCOUNT);
			}
		}
		else
		{
			playerWealth.Set(resourceType, amount);
		}

		OnRubiesChanged();
	}

	/// <summary>
	/// No server report here, but the payment service is told the new balance with the given update
	/// time; Update passes the timer's end time so a late frame does not shift the income time.
	/// </summary>
	public void AddLocally(WealthType resourceType, int amount, TransactionType txType, DateTime updateTime)
	{
		playerWealth.AddLocally(resourceType, amount, txType, updateTime);
		paymentService.OnWealthChanged(resourceType, playerWealth.Get(resourceType), amount, txType, updateTime);
		OnRubiesChanged();
	}

	/// <summary>
	/// Reports to statistics and the server but, unlike AddLocally, does not notify the payment
	/// service.
	/// </summary>
	public void Add(WealthType resourceType, int amount, TransactionType txType)
	{
		if (playerWealth == null)
		{
			Debug.LogWarning("Player walth is null!");
			return;
		}

		playerWealth.AddLocally(resourceType, amount, txType, DateTime.UtcNow);
		StatisticCollector.ReportConsume(resourceType, amount, playerWealth.Get(resourceType), txType);
		ReportConsume(resourceType, amount, playerWealth.Get(resourceType), txType);
		OnRubiesChanged();
	}

	public void SaveProgress(string saveText, string desc, string currentHash, bool overwrite, int format)
	{
		StartCoroutine(SaveProgressCoroutine(saveText, desc, currentHash, overwrite, format));
	}

	/// <summary>
	/// Each top-level save increments globalToken; callbacks that captured an older value see a
	/// mismatch and stop, so only the latest save writes state.
	/// </summary>
	private bool FitToken(int localToken)
	{
		if (localToken == globalToken)
		{
			return true;
		}
		else
		{
			Debug.LogError("SAVE: save token " + localToken + " is old");
			return false;
		}
	}

	/// <summary>
	/// Waits for the reply; on a transport error the callback is skipped and the caller keeps its
	/// old server hash, while decode errors propagate out of the coroutine.
	/// </summary>
	private IEnumerator GetServerInfo(Action<SaveLogInfo> callback)
	{
		WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(SaveInfoRequest());
		yield return StartCoroutine(www.www.WaitForResponse());
		if (www.www.exception != null)
		{
			Debug.Log("Error while processing request:" + www.www.exception + " request:" + www.www.InfoString(true));
		}
		else
		{
			SaveLogInfo remoteSaveInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(www);
			callback.Invoke(remoteSaveInfo);
		}
	}

	private int globalToken = 0;

	/// <summary>
	/// Top-level calls wait for the previous save's timer, retries with deep above zero do not.
	/// Overwrite saves first refresh the known server hash, then a SaveTransaction is logged and
	/// the save is sent with that hash as lastSaveHash. On NewerSaveExists a top-level save fetches
	/// the server hash; if it is one of this client's own, it adopts it and retries once at deep 1,
	/// otherwise it stops and releases the timer.
	/// </summary>
	private IEnumerator SaveProgressCoroutine(string saveText, string desc, string currentHash, bool overwrite, int format, int deep = 0)
	{
		if (currentAuth == null) yield break;
		while (deep == 0 && saveTimer != null && !saveTimer.IsEnded()) yield return null;

		saveTimer = new RealTimer(300);//300 seconds limit for saving and repetative retries

		// Retries keep the token of their top-level save so their callbacks still count as
		// current.
		if (deep == 0) globalToken++;

		int localToken = globalToken;

		// Plain text is sent as Base64 of its UTF-8 bytes; text that is already encrypted goes out
		// unchanged.
		if (Encryption.IsDecrypted(saveText))
		{
			saveText = Convert.ToBase64String(Encoding.UTF8.GetBytes(saveText));
		}

		if (overwrite)
		{
			//Server logic is very simple, if we don't check, we overwrite everything
			yield return StartCoroutine(GetServerInfo(info =>
			{
				if (info != null && FitToken(localToken))
				{
					saveState.remoteSaveHash = info.saveHash;
				}
			}));

			// A newer save may have started while waiting for the server hash, and then this one
			// stops.
			if (!FitToken(localToken))
			{
				StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, String.Empty, desc, "timout_on_get_server_hash");
				yield break;
			}
		}

		Debug.Log("SAVE: Start saving to server, currentHash:" + currentHash + " lastKnownRemoteSave:" + saveState.remoteSaveHash + " token " + localToken);
		StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, String.Empty, desc, "start_saving");

		// Logged before sending so later hash comparisons through HasHash can recognise this
		// attempt.
		var transaction = new SaveTransaction
		{
			LocalSaveHash = currentHash,
			RemoteSaveHash = saveState.remoteSaveHash,
			LocalDescription = desc
		};

		saveTransactions.StartTransaction(transaction);

		Request saveProgressRequest = SaveProgressRequest(saveText, desc, currentHash, saveState.remoteSaveHash, format);

		StartCoroutine(SendPostRequest(saveProgressRequest, request =>
		{
			// A reply for a superseded save is dropped without touching the hashes or the timer.
			if (!FitToken(localToken))
			{
				StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, String.Empty, desc, "timout_on_request");
				return;
			}
			SaveLogInfo response;
			try
			{
				response = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request);
				if (response != null)
				{
					StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, response.saveHash, desc, "saved");
					Debug.Log("SAVE: Saved to server hash: " + response.saveHash);
					saveState.remoteSaveHash = response.saveHash;
					SaveCurrentState();
					saveTimer = null;
				}
				else
				{
					StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "empty", desc, "not_saved_null_response");
					saveTimer = null;
				}
			}
			catch (Error e)
			{
				if (e.error == "NewerSaveExists")
				{
					StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", desc, "newer_save_exist");
					Debug.Log("SAVE: Newer save exists");
					// At deep 1 or more this error ends the attempt without clearing saveTimer, so
					// the next top-level save waits for it to run out.
					if (deep == 0)
					{
						//only one reaction for newer save exists
						//Lets ask for a fresh save hash
						StartCoroutine(SendPostRequest(SaveInfoRequest(), www =>
						{
							if (!FitToken(localToken))
							{
								return;
							}
							SaveLogInfo remoteSaveInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(www);
							Debug.Log("SAVE: Remote save info:" + remoteSaveInfo.saveHash + " but expected " + saveState.remoteSaveHash +
							          " TODO:offer to choose between local/remote");

							if (saveTransactions.HasHash(remoteSaveInfo.saveHash))
							{
								saveState.remoteSaveHash = remoteSaveInfo.saveHash;
								Debug.Log("SAVE: Remembered save hash! " + remoteSaveInfo.saveHash + ". Restart saving process.");
								StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", desc, "remember_server_hash");
								StartCoroutine(SaveProgressCoroutine(saveText, desc, currentHash, overwrite, format, deep + 1));
							}
							else
							{
								//VERY BAD CASE

								saveTimer = null;
								StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", desc, "cannot_remember");
								Debug.Log("SAVE: nothing we can do.");
							}
						}));
					}
				}
				else
				{
					StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", e.ToString(), "unknown_error");
					Debug.Log("SAVE: Error: " + e);
					saveTimer = null;
				}
			}
			catch (Exception e)
			{
				Session.LogFatal("SAVE: " + e);
				StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", e.ToString(), "fatal_error");
				saveTimer = null;
			}
		}));
	}

	/// <summary>
	/// lastSaveHash is the server hash this client last knew, currentSaveHash identifies the data
	/// being sent.
	/// </summary>
	private Request SaveProgressRequest(string aData, string aDesc, string currentHash, string lastSaveHash, int format)
	{
		if (currentAuth == null) return null;
		var request = new SaveProgressRequest();
		request.data = aData;
		request.desc = aDesc;
		request.currentSaveHash = currentHash;
		request.lastSaveHash = lastSaveHash;
		request.format = format;
		WrapRequest(request);
		return request;
	}

	public Request SaveInfoRequest()
	{
		if (currentAuth == null) return null;
		var request = new SaveInfoRequest();
		WrapRequest(request);
		return request;
	}

	public GetWealthRequest GetWealthRequest()
	{
		if (currentAuth == null) return null;
		var request = new GetWealthRequest();
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Besides building the request, replaces the cached own profile with the given name and photo
	/// and the client uid; without auth nothing changes.
	/// </summary>
	public SyncMyInfoRequest SyncMyInfoRequest(string name, string photo, string gender, int age, string lang)
	{
		if (currentAuth == null) return null;
		myInfo = new FriendInfo() { name = name, photo = photo, uid = GetClientUid() };
		var request = new SyncMyInfoRequest(name, photo, gender, age, lang);
		WrapRequest(request);
		return request;
	}

	public IsFriendsRegisteredRequest IsFriendsRegisteredRequest(List<string> uids)
	{
		if (currentAuth == null) return null;
		var request = new IsFriendsRegisteredRequest(uids);
		WrapRequest(request);
		return request;
	}

	public IsFriendsOnlineRequest IsFriendsOnlineRequest()
	{
		if (currentAuth == null) return null;
		var request = new IsFriendsOnlineRequest();
		WrapRequest(request);
		return request;
	}

	public void SetPlayerInfo(PrefsString playerName)
	{
		if (myPlayerInfo != null)
		{
			myPlayerInfo.nick = playerName;
			SetPlayerInfo(myPlayerInfo);
		}
		else
		{
			SetPlayerInfo(new PlayerInfoResponse() {nick = playerName});
		}
	}

	/// <summary>
	/// Reference comparison; passing the cached object again changes nothing.
	/// </summary>
	public void SetPlayerInfo(PlayerInfoResponse response)
	{
		if (myPlayerInfo != response)
		{
			myPlayerInfo = response;
		}
	}

	/// <summary>
	/// Built once when a payment service exists: the friend list entry for the own uid is
	/// preferred, else the payment service's name. Merging from myPlayerInfo happens only in this
	/// first build; when that info is missing, RequestPlayerInfo stores the reply later but the
	/// cached profile is not revisited here.
	/// </summary>
	public FriendInfo GetMyInfo()
	{
		if (Session.PaymentServiceExists() && myInfo == null)
		{
			string uid = GetClientUid();
			if (FriendExists(uid))
			{
				myInfo = GetFriendInfo(uid);
			}
			else
			{
				myInfo = new FriendInfo()
				{
					name = paymentService.GetClientName(),
					photo = String.Empty,
					uid = uid
				};
			}

			if (myPlayerInfo == null)
			{
				RequestPlayerInfo();
			}
			else
			{
				if (string.IsNullOrEmpty(myInfo.photo))
				{
					myInfo.photo = myPlayerInfo.photo;
				}

				if (string.IsNullOrEmpty(myInfo.name))
				{
					myInfo.name = myPlayerInfo.nick;
				}

				if (myInfo.friendInfoResponse == null)
				{
					myInfo.friendInfoResponse = new FriendInfoResponse();
				}
				// A rating of zero is treated as unset and taken from the player info.
				if (myInfo.friendInfoResponse.rating == 0)
				{
					myInfo.friendInfoResponse.rating = (int) myPlayerInfo.rating;
				}

				if (string.IsNullOrEmpty(myInfo.friendInfoResponse.name))
				{
					myInfo.friendInfoResponse.name = myInfo.name;
				}
			}

			// Only an exactly empty name is replaced; a null name stays null.
			if (myInfo.name == string.Empty)
			{
				myInfo.name = SdUtils.GenerateMyName();
			}
		}

		return myInfo;
	}

	/// <summary>
	/// Set when a gift or bonus popup opens and reset by the recheck action when it closes.
	/// </summary>
	internal bool shownGiftPopup;
	private List<GiftResponse> currentGifts;
	internal bool GotAtLeastOneFriendInfo;
	/// <summary>
	/// Set when a ping reports ServerOverloaded; it stretches the ping interval and makes GetChat
	/// do nothing.
	/// </summary>
	private bool lightMode;

	public LevelDoneRequest GetLevelDoneRequest(int level, Campaign campaign, bool win)
	{
		if (currentAuth == null) return null;
		var request = new LevelDoneRequest(level, campaign, win);
		WrapRequest(request);
		return request;
	}

	public DuelGetInvite DuelGetInvite()
	{
		if (currentAuth == null) return null;
		var request = new DuelGetInvite();
		WrapRequest(request);
		return request;
	}

	public PingRequest GetPingRequest()
	{
		if (currentAuth == null) return null;
		var request = new PingRequest();
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Restarted by OnAuthorizationSuccessSaveReady. Each cycle waits one second, pings, then waits
	/// 20 seconds, or 120 in light mode until its 600-second timer has ended, giving cycles of
	/// about 21 or 121 seconds. The wait on SendPostRequest ends once sending starts, so the reply
	/// may be handled during the following wait.
	/// </summary>
	private IEnumerator PingCoroutine()
	{
		Timer lightModetimer = null;
		while (true)
		{
			yield return new WaitForSeconds(1);

            PingRequest pingRequest = GetPingRequest();
            yield return StartCoroutine(SendPostRequest(pingRequest, request =>
            {
                try
                {
                    P response = WWWRequestEncoder.DecodeResponse<P>(request);
                    if (response != null)
                    {
                        if (response.bonuses != null && response.bonuses.Count > 0)
                        {
                            // New bonuses and gifts go to their queues and trigger the popup
                            // check, which shows nothing while a game is running.
                            LoginData.bonuses.AddRange(response.bonuses);
                            ShowGiftsAndBonusesPopup();
                        }
                        // Zero leaves the statistics level unchanged; level 10 also turns on
                        // logging of every HTTP request.
                        if (response.sl != 0)
                        {
                            GlobalSetup.LevelOfStatistic = response.sl;
                            if (response.sl == 10)
                            {
                                HTTP.Request.LogAllRequests = true;
                                HTTP.Request.VerboseLogging = true;
                            }
                        }
                        if (response.gifts != null && response.gifts.Count > 0)
                        {
                            AddGifts(response.gifts);
                        }
                        // The server can send a command that runs at once on the client.
                        if (response.command != null)
                        {
                            response.command.DoCommand();
                        }
                    }
                }
                catch (Error e)
                {
                    if (e.error == "ServerOverloaded")
                    {
                        Debug.Log("LightMode active");
                        lightMode = true;
                        lightModetimer = new Timer(600);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }));
		    if (lightMode)
			{
				if (lightModetimer != null && lightModetimer.IsEnded())
				{
					Debug.Log("LightMode inactive");
					lightMode = false;
					yield return new WaitForSeconds(20);
				}
				else
				{
					yield return new WaitForSeconds(120);
				}
			}
			else
			{
				yield return new WaitForSeconds(20);
			}
		}
	}

	/// <summary>
	/// Creates the backing list on first use, unlike the CurrentGifts getter, so the gifts are
	/// kept.
	/// </summary>
	internal void AddGifts(List<GiftResponse> gifts)
	{
		if (currentGifts == null)
		{
			currentGifts = new List<GiftResponse>();
		}
		currentGifts.AddRange(gifts);
		ShowGiftsAndBonusesPopup();
	}

	/// <summary>
	/// The payment service is told first; the share request carries an empty message and its reply
	/// is ignored.
	/// </summary>
	public void OnLevelUp(MonsterKind monsterKind, int newLevel)
	{
		paymentService.ReportHeroLevelUp(monsterKind, newLevel);
		StartCoroutine(SendPostRequest(ShareLevelRequest(newLevel, paymentService.GetPartnerName()), request =>
		{
		}));
	}

	public void ReportCampaignCompleted(Campaign campaign)
	{
		paymentService.ReportCampaignCompleted(campaign);
	}

	/// <summary>
	/// The message comes from the share object, empty when none is given.
	/// </summary>
	public ShareLevelRequest ShareLevelRequest(int level, string source, ShareObject data = null)
	{
		if (currentAuth == null) return null;
		string message = string.Empty;
		if (data != null)
		{
			message = data.message;
		}
		var request = new ShareLevelRequest(level, source, message);
		WrapRequest(request);
		return request;
	}

	public ShareUnlockRequest ShareUnlockRequest(string source, ShareObject data)
	{
		if (currentAuth == null) return null;
		var request = new ShareUnlockRequest(source, data.message);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// The caller's action receives the decoded reply; decode errors are not caught here.
	/// </summary>
	public void ChangeUid(string uid, string data, Action<ChangeUidResponse> callback)
	{
		StartCoroutine(SendPostRequest(ChangeUidRequest(uid, data), www =>
		{
			callback.Invoke(WWWRequestEncoder.DecodeResponse<ChangeUidResponse>(www));
		}));
	}

	public void ReportRefererRequest(string uid)
	{
		StartCoroutine(SendPostRequest(ReportReferer(uid), request =>
		{
		}));
	}

	public ChangeUidRequest ChangeUidRequest(string uid, string data)
	{
		if (currentAuth == null) return null;
		var request = new ChangeUidRequest(uid, data);
		WrapRequest(request);
		Debug.Log("Uid: " + uid + ", data: " + data);
		return request;
	}

	public ReferralRequest ReportReferer(string uid)
	{
		if (currentAuth == null) return null;
		var request = new ReferralRequest(uid);
		WrapRequest(request);
		return request;
	}

	public SyncFriendsRequest SyncFriendsRequest(List<SyncFriend> friends)
	{
		if (currentAuth == null) return null;
		var request = new SyncFriendsRequest(friends);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// PlayGame is started by name, which is what lets StopCoroutine by name stop an earlier run
	/// before the fresh state begins matchmaking.
	/// </summary>
	public void PlayMultiplayerGame(MultiplayerGameType type, MultiplayerCallback multiplayerCallback)
	{
		StopCoroutine("PlayGame");
		multiplayerState = new MultiplayerState(type, multiplayerCallback);
		multiplayerState.gameState = GameState.Waiting;
		StartCoroutine("PlayGame");
	}

	/// <summary>
	/// Sets up duel state without matchmaking; StartDuel fills in the game id afterwards.
	/// </summary>
	public void WaitDuel(MultiplayerCallback multiplayerCallback)
	{
		multiplayerState = new MultiplayerState(MultiplayerGameType.Duel, multiplayerCallback);
	}

	/// <summary>
	/// Restarts matchmaking with the current state, so a new player token is requested.
	/// </summary>
	public void FailedToConnectMultiplayerGame()
	{
		StopCoroutine("PlayGame");
		StartCoroutine("PlayGame");
	}

	/// <summary>
	/// Marks the game stopping, notifies the listener, sends the duel finish for duels, then
	/// reports completion to the server.
	/// </summary>
	public void FinishMultiplayerGame(bool winner)
	{
		if (multiplayerState != null)
		{
			multiplayerState.gameState = GameState.Stopping;
			multiplayerState.multiplayerCallback.OnMultiplayerEnded();
			if (multiplayerState.GameType == MultiplayerGameType.Duel) DuelFinishRequest();
			StartCoroutine(StopGameCoroutine(winner));
		}
	}

	private IEnumerator StopGameCoroutine(bool winner)
	{
		// Built before the state is cleared because it needs the game id.
		var request = GetGameStatusUpdateRequest(multiplayerState.gameId, winner, "COMPLETE", "finished");
		multiplayerState = null;
		WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
		yield return StartCoroutine(www.www.WaitForResponse());
	}

	private GameStatusUpdateRequest GetGameStatusUpdateRequest(string gameId, bool isWinner, string status, string urlStatus)
	{
		if (currentAuth == null) return null;
		var request = new GameStatusUpdateRequest(gameId, isWinner, status, urlStatus);
		WrapRequest(request);
		return request;
	}

	public void CancelGame()
	{
		StartCoroutine(CancelGameCoroutine());
	}

	/// <summary>
	/// Stops matchmaking, sends the cancel with the player token when authorized and waits for its
	/// reply, then clears the state.
	/// </summary>
	private IEnumerator CancelGameCoroutine()
	{
		if (multiplayerState != null)
		{
			StopCoroutine("PlayGame");
			if (currentAuth != null)
			{
				var cancel = new CancelGameRequest(multiplayerState.playerToken);
				WrapRequest(cancel);
				WWWRequest cancelRequest = WWWRequestEncoder.EncodeRequestWWWPost(cancel);
				yield return StartCoroutine(cancelRequest.www.WaitForResponse());
			}

			multiplayerState = null;
		}
	}

	/// <summary>
	/// Asks the server for a player token, then polls CheckGame once a second until the lobby
	/// reports MATCHED_READY. Once the 90-second timer has ended, every further poll asks
	/// OnTimeoutCallback whether to give up; false keeps waiting. On a match it stores the game id,
	/// opponent and lobby status and enters host or client mode.
	/// </summary>
	private IEnumerator PlayGame()
	{
		if (currentAuth == null)
		{
			multiplayerState.multiplayerCallback.OnMultiplayerCancel();
			yield break;
		}

		Debug.Log("AskForGame");
		StatisticCollector.NetworkEvent("AskForGame", String.Empty);

		var askForGameRequest = new AskForGameRequest("RANKED", "player@game.example", Network.player.ipAddress, GlobalSetup.NetworkProtocolVersion);
		WrapRequest(askForGameRequest);

		WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(askForGameRequest);
		yield return StartCoroutine(www.www.WaitForResponse());

		var playerToken = WWWRequestEncoder.DecodeResponse<PlayerToken>(www);
		// No token means no queue entry; the game type is reset and the listener told to cancel.
		if (playerToken == null)
		{
			multiplayerState.GameType = MultiplayerGameType.None;
			multiplayerState.multiplayerCallback.OnMultiplayerCancel();
			yield break;
		}

		Debug.Log("game player token:" + playerToken);
		multiplayerState.playerToken = playerToken.playerToken;

		CheckGame checkGame = GetCheckGameRequest(playerToken);
		LobbyStatus lobbyStatus = null;

		Timer timer = new Timer(90);
		while (lobbyStatus == null || lobbyStatus.state != "MATCHED_READY")
		{
			yield return new WaitForSeconds(1);
			WWWRequest encodeRequestWww = WWWRequestEncoder.EncodeRequestWWWPost(checkGame);
			yield return StartCoroutine(encodeRequestWww.www.WaitForResponse());
			lobbyStatus = WWWRequestEncoder.DecodeResponse<LobbyStatus>(encodeRequestWww);
			Debug.LogWarning(lobbyStatus);
			if (lobbyStatus != null)
			{
				// Feeds QueueSize for the waiting UI.
				multiplayerState.queueSize = lobbyStatus.queueSize;
			}
			if (timer.IsEnded())
			{
				if (multiplayerState.multiplayerCallback.OnTimeoutCallback())
				{
					yield break;
				}
			}
		}

		if (lobbyStatus == null || lobbyStatus.state != "MATCHED_READY")
		{
			multiplayerState.GameType = MultiplayerGameType.None;
			multiplayerState.multiplayerCallback.OnMultiplayerCancel();
			Debug.Log("Failed to match");
			if (lobbyStatus != null)
			{
				Debug.Log("Lobby status:" + lobbyStatus);
			}
			yield break;
		}

		Debug.Log("Lobby status:" + lobbyStatus);

		multiplayerState.gameId = lobbyStatus.gameId;
		Debug.Log("lobbyStatus.opponentInfo = " + lobbyStatus.opponentInfo);
		multiplayerState.opponentInfo = new FriendInfo(lobbyStatus.opponentInfo);
		Session.QuickPlayLobbyStatus = lobbyStatus;

		// The side the server names as host registers as game server; the other connects as
		// client.
		if (lobbyStatus.isHost)
		{
			multiplayerState.multiplayerCallback.OnRegisterGameServerMode(lobbyStatus.gameId);
		}
		else
		{
			multiplayerState.multiplayerCallback.OnRegisterConnectedClientMode(lobbyStatus.gameId);
		}
	}

	private CheckGame GetCheckGameRequest(PlayerToken playerToken)
	{
		if (currentAuth == null) return null;
		var request = new CheckGame() { playerToken = playerToken.playerToken };
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Reports the game as started; the reply is ignored.
	/// </summary>
	public void PlayerConnected()
	{
		if (multiplayerState != null)
		{
			StartCoroutine(SendPostRequest(GetGameStatusUpdateRequest(multiplayerState.gameId, false, "STARTED", "started"), a =>
			{
			}));
		}
	}

	/// <summary>
	/// Reports a failed connection with the finished status; the reply is ignored.
	/// </summary>
	public void FailedToConnect()
	{
		if (multiplayerState != null)
		{
			StartCoroutine(SendPostRequest(GetGameStatusUpdateRequest(multiplayerState.gameId, false, "FAILED", "finished"), a =>
			{
			}));
		}
	}

	public void ConnectedToServer()
	{
		if (multiplayerState != null)
		{
			StartCoroutine(SendPostRequest(GetGameStatusUpdateRequest(multiplayerState.gameId, false, "STARTED", "started"), a =>
			{
			}));
		}
	}

	/// <summary>
	/// Only the Base64 of Encryption.Hash(password) is sent and stored; the typed password is not
	/// kept.
	/// </summary>
	public void Register(string username, string password, Action onRegister, Action<string> onFail)
	{
		StartCoroutine(RegisterCoroutine(username, password, onRegister, onFail));
	}

	private IEnumerator RegisterCoroutine(string username, string password, Action onRegister, Action<string> onFail)
	{
		var passBytes = Encryption.Hash(password);
		var base64pass = Convert.ToBase64String(passBytes);

		WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(GetRegisterRequest(username, base64pass));
		yield return StartCoroutine(www.www.WaitForResponse());

		try
		{
			var loginToken = WWWRequestEncoder.DecodeResponse<LoginToken>(www);
			if (loginToken != null)
			{
				CurrentAuth = new AuthData(loginToken.loginToken);
				PlayerPrefs.SetString("login", username);
				PlayerPrefs.SetString("password", base64pass);
				onRegister.Invoke();
			}
			else
			{
				// With no token and a transport error, the error is only logged and neither
				// onRegister nor onFail is called.
				if (www.www.exception != null)
				{
					Session.LogError("Cannot register: " + www.www.exception);
				}
				else
				{
					onFail.Invoke(www.www.ResponseText());
				}
			}
		}
		catch (Error e)
		{
			switch (e.error)
			{
				// Wrong credentials remove the stored login before onFail runs.
				case "LoginCredentialsWrong":
					PlayerPrefs.DeleteKey("login");
					PlayerPrefs.DeleteKey("password");
					break;
			}
			onFail.Invoke(e.ToString());
		}
		catch (Exception e)
		{
			Session.LogWarning(e.ToString());
			onFail.Invoke(e.ToString());
		}
	}

	private Request GetRegisterRequest(string username, string passBytes)
	{
		if (currentAuth == null) return null;
		var request = new RegisterRequest(username, passBytes);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Pushes pending progress to the server, drops the in-memory save, and stores the new
	/// credentials before LoginCoroutine asks the payment service for an auth request.
	/// </summary>
	public void Login(string playerName, string password, Action onSuccess, Action<string> onFail)
	{
		Session.SaveProgressToServerIfNeeded();

		Session.sessionPlayer = null;
		Session.Save = null;

		var passBytes = Encryption.Hash(password);
		var base64pass = Convert.ToBase64String(passBytes);
		PlayerPrefs.SetString("login", playerName);
		PlayerPrefs.SetString("password", base64pass);

		StartCoroutine(LoginCoroutine(onSuccess, onFail, false));
	}

	/// <summary>
	/// With no auth request the call succeeds at once. Otherwise it authorizes, fetches save info
	/// and, unless ignoreSave, starts LoadServerSave; onSuccess runs right after that starts,
	/// before the save is downloaded. A server Error shows a message box without calling onFail,
	/// and NoSavesFound is silent when ignoreNoSaveError is set.
	/// </summary>
	private IEnumerator LoginCoroutine(Action onSuccess, Action<string> onFail, bool ignoreNoSaveError, bool ignoreSave = false)
	{
		AuthRequest request = PaymentService.GetAuthRequest();
		if (request == null)
		{
			onSuccess.Invoke();
			yield break;
		}
		yield return StartCoroutine(PaymentService.RequestAuthCoroutine(request));

		var info = SaveInfoRequest();
		// Still unauthorized after the auth attempt: the coroutine stops without calling either
		// action.
		if (info == null) yield break;
		StartCoroutine(SendPostRequest(info,
			www =>
			{
				try
				{
					SaveLogInfo remoteSaveInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(www);
					string bad_reason;
					if (!SessionPlayer.IsValidSaveVersion(remoteSaveInfo.format, out bad_reason))
					{
						remoteSaveInfo = null;
					}

					Debug.Log("Log info: " + remoteSaveInfo);
					if (!ignoreSave)
					{
						LoadServerSave(remoteSaveInfo);
					}
					onSuccess.Invoke();
				}
				catch (Error e)
				{
					if (e.error != "NoSavesFound" || !ignoreNoSaveError)
					{
						Debug.Log("No saves on server: " + e);
						Session.ShowMessageBox(e.ToString());
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to access account, error: " + e);
					Session.ShowMessageBox("Failed to access account, error: " + e);
					onFail.Invoke(e.ToString());
				}
			}));
	}

	public bool IsAuthorized()
	{
		return !(currentAuth == null);
	}

	public bool HasCredintials()
	{
		return !string.IsNullOrEmpty(PlayerPrefs.GetString("login"));
	}

	/// <summary>
	/// Requires both a live auth and stored login credentials.
	/// </summary>
	public bool IsLoggedIn()
	{
		return currentAuth != null && !string.IsNullOrEmpty(PlayerPrefs.GetString("login"));
	}

	/// <summary>
	/// Pushes progress, clears the session, credentials and save hashes, then logs in again
	/// ignoring any server save, and writes a default save for the first campaign unlocked by
	/// default.
	/// </summary>
	public void Logout()
	{
		Session.SaveProgressToServerIfNeeded();

		Session.sessionPlayer = null;
		Session.Save = null;
		PlayerPrefs.DeleteKey("login");
		PlayerPrefs.DeleteKey("password");
		saveState = new SaveProgressState();
		StartCoroutine(LoginCoroutine(() =>
		{
			CampaignConfig campaignConfig = null;
			foreach (var config in CampaignSetup.GetUnlockedByDefaultCampaigns())
			{
				campaignConfig = config;
				break;
			}
			SessionPlayer current = SessionPlayer.CreateDefaultSave(campaignConfig.Campaign);
			current.SaveProgress(true, true, true, false, true);
		}, s =>
		{
			// ignored
		}, ignoreNoSaveError: true, ignoreSave: true));
	}

	public int GetUnreportedTransactionsCount()
	{
		return transactionContainer.GetUnreportedTransactionsCount();
	}

	/// <summary>
	/// Gold is rubies times RubySetup.RubiesToGoldRatio; with a ratio of 10, 5 rubies give 50 gold.
	/// Non-positive counts and refused consumption return false without changes.
	/// </summary>
	public bool ConvertRubies(int rubyCount)
	{
		if (rubyCount > 0 && (Consume(WealthType.RUBIES, rubyCount, TransactionType.ConvertRubies)))
		{
			Session.Save.AddGold(rubyCount * RubySetup.RubiesToGoldRatio);
			Session.SaveToServer(false, true, false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A pack missing from the table returns false before any rubies are consumed, because
	/// &amp;&amp; stops at the failed lookup.
	/// </summary>
	public bool ConvertRubiesToGold(GoldPack goldKey)
	{
		GoldPackConfig goldPackConfig;
		if (RubySetup.GoldExchangeRatesDict.TryGetValue(goldKey, out goldPackConfig) &&
			(Consume(WealthType.RUBIES, goldPackConfig.Ruby, TransactionType.ConvertRubiesWithBonus)))
		{
			Session.Save.AddGold(goldPackConfig.Gold);
			Session.SaveToServer(false, true, false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The key is the number of stars bought, the table value its ruby price.
	/// </summary>
	public bool ConvertRubiestoStarsWithBonus(int starKey)
	{
		int rubyCount;
		if (RubySetup.StarsExchangeRatesDict.TryGetValue(starKey, out rubyCount) &&
			(Consume(WealthType.RUBIES, rubyCount, TransactionType.PurchaseStars)))
		{
			Session.Save.AssignBoughtStars(starKey);
			Session.SaveToServer(false, true, false);
			return true;
		}
		return false;
	}

	public bool ConvertRubiesToStars(int rubyCount)
	{
		if (rubyCount > 0 && (Consume(WealthType.RUBIES, rubyCount, TransactionType.PurchaseStars)))
		{
			// Integer division: 7 rubies with a ratio of 3 give 2 stars, and all 7 rubies are
			// consumed.
			Session.Save.AssignBoughtStars(rubyCount / RubySetup.StarToRubyRatio);
			Session.SaveToServer(false, true, false);
			return true;
		}
		return false;
	}

	public string GetClientUid()
	{
		if (!Session.PaymentServiceExists())
		{
			Debug.Log("Payment service = NULL while getting client Uid");
			return string.Empty;
		}
		return paymentService.GetClientId();
	}

	/// <summary>
	/// An empty nick is replaced by a generated name before it is cached and passed on.
	/// </summary>
	public void RequestPlayerInfo(Action<PlayerInfoResponse> responseCallback = null)
	{
		StartCoroutine(SendPostRequest(GetPlayerInfoRequest(), www =>
		{
			var playerInfoResponse = WWWRequestEncoder.DecodeResponse<PlayerInfoResponse>(www);
			if (string.IsNullOrEmpty(playerInfoResponse.nick))
			{
				playerInfoResponse.nick = SdUtils.GenerateMyName();
			}
			SetPlayerInfo(playerInfoResponse);
			if (responseCallback != null)
			{
				responseCallback.Invoke(playerInfoResponse);
			}
		}));
	}

	private Request GetPlayerInfoRequest()
	{
		if (currentAuth == null) return null;
		var request = new PlayerInfoRequest();
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Rounds up. Example: a cost of 250 with a ratio of 100 gives 2.5, which becomes 3 rubies.
	/// </summary>
	public static int GetGoldCostInRubies(int upgradeCost)
	{
		return (int) Mathf.Ceil(upgradeCost*1f/RubySetup.RubiesToGoldRatio);
	}

	public void PopupOpened(string browserName = "")
	{
		Debug.Log("Message from JS: PopupOpened! Need to PAUSE game? Browser:" + browserName);

		// The share info popup opens only during a running game that is not paused by the player.
		if (The.gameLogic != null && The.gameLogic.GameStarted && !The.gameLogic.IsPausedManual())
		{
			GuiBase.OpenShareInfoPopup();
		}
	}

	public void PopupClosed(string browserName = "")
	{
		Debug.Log("Message from JS: PopupClosed! Need to unpause game? Browser:" + browserName);
		GuiBase.CloseShareInfoPopup();
	}

	public void PopupNotOpened(string browserName = "")
	{
		Debug.Log("Message from JS: PopupNotOpened! Need to show popup unblock! " + " Browser:" + browserName);
		GuiBase.OpenPopupUnblockPopup(browserName);
	}

	public void OpenPaymentWindow()
	{
		Debug.Log("Message from JS: OpenPaymentWindow");
		GuiBase.OpenPaymentWindow();
	}

	/// <summary>
	/// Chat messages are prefixed with the own name as "name: text"; other message types go out
	/// unchanged.
	/// </summary>
	public void SendChat(string text, MsgType type, Action<List<ChatMsg>> action, string roomName)
	{
		string msg;
		if (type == MsgType.Msg)
		{
			msg = Session.IntegrationService.GetMyInfo().name + ": " + text;
		}
		else
		{
			msg = text;
		}
		StartChat(msg, type, action, roomName);
	}

	/// <summary>
	/// The id of the last message returned becomes the read position, so the next request asks only
	/// for later messages.
	/// </summary>
	public void StartChat(string msg, MsgType type, Action<List<ChatMsg>> action, string roomName)
	{
		StartCoroutine(SendPostRequest(GetChatMessage(lastChatPos, msg, roomName, type), www =>
		{
			var responseArray = WWWRequestEncoder.DecodeResponseArray<ChatMsg>(www);
			if (responseArray.Count > 0)
			{
				var chatMsg = responseArray[responseArray.Count - 1];
				lastChatPos = chatMsg.id;
			}
			action.Invoke(responseArray);
		}));
	}

	/// <summary>
	/// In light mode nothing is sent and the action is not called. The room is the current
	/// localization language.
	/// </summary>
	public void GetChat(Action<List<ChatMsg>> action)
	{
		if (lightMode)
		{
			return;
		}
		StartCoroutine(SendPostRequest(GetChatRequest(lastChatPos, Localization.language), www =>
		{
			var responseArray = WWWRequestEncoder.DecodeResponseArray<ChatMsg>(www);
			if (responseArray.Count > 0)
			{
				var chatMsg = responseArray[responseArray.Count - 1];
				lastChatPos = chatMsg.id;
			}
			action.Invoke(responseArray);
		}));
	}

	private Request GetChatRequest(int lastPos, string room)
	{
		if (currentAuth == null) return null;
		Request request = new GetChatRequest(lastPos, room);
		WrapRequest(request);
		return request;
	}

	private Request GetChatMessage(int pos, string msg, string rmNm, MsgType type)
	{
		if (currentAuth == null) return null;
		Request request = new SendMessageRequest(pos, msg, rmNm, type);
		WrapRequest(request);
		return request;
	}


	public void ReceiveResult(string receiveResult)
	{
		Debug.Log("ReceiveResult");
		Debug.Log(receiveResult);
	}

	private int lastChatPos;

	/// <summary>
	/// Iterates over a copy because AddLocally notifies the payment service, which may change
	/// incomeMap. An ended lives timer adds one life stamped with the timer's end time; the payment
	/// service is told about ended timers only after the loop.
	/// </summary>
	private void Update()
	{
		List<WealthType> removeList = new List<WealthType>();
		var enumerator = new Dictionary<WealthType, DateTimeTimer>(incomeMap);
		foreach (var timer in enumerator)
		{
			if (timer.Key == WealthType.LIVES)
			{
				if (timer.Value.IsEnded())
				{
					removeList.Add(timer.Key);
					AddLocally(timer.Key, 1, TransactionType.LifeIncomeByTimer, timer.Value.endTime);
				}
			}
		}

		foreach (var wealthType in removeList)
		{
			paymentService.IncomeTimerEnded(wealthType);
		}

		// Local notifications are cleared on every frame while the app runs.
		Notifications.RemoveAllLocalNotifications();
	}


	/// <summary>
	/// Seconds left on the timer, or 0 when none is set for that type.
	/// </summary>
	public float GetNextWealthUpdateDelay(WealthType type)
	{
		DateTimeTimer endTime;
		if (incomeMap.TryGetValue(type, out endTime))
		{
			return endTime.Left();
		}

		return 0;
	}

	public bool ConvertRubiesToLives(int rubyCount)
	{
		if (rubyCount > 0 && (Consume(WealthType.RUBIES, rubyCount, TransactionType.PurchaseLives)))
		{
			// Integer division: with a ratio of 2, 5 rubies give 2 lives and all 5 are consumed.
			AddLocally(WealthType.LIVES, rubyCount / RubySetup.LifeToRubyRatio, TransactionType.PurchaseLives, DateTime.UtcNow);
			return true;
		}
		return false;
	}

	public void SetSecondsTilNextIncome(WealthType resourceType, long secondsTillNext)
	{
		Debug.Log("Seconds till next:" + secondsTillNext + " res:" + resourceType);
		incomeMap[resourceType] = new DateTimeTimer(secondsTillNext);
	}

	public void RemoveNextIncome(WealthType wealthType)
	{
		incomeMap.Remove(wealthType);
	}

	/// <summary>
	/// Premium accounts get no life back; IsLivesOk lets them play with any number of lives.
	/// </summary>
	public void ReturnLife()
	{
		if (!IsPremiumAccount())
		{
			Add(WealthType.LIVES, 1, TransactionType.ReturnLife);
		}
	}

	public void OnLoginFailed(string message)
	{
		callback.OnLoginFailed(message);
	}

	public void OnConnectionFailed(string errorMessage)
	{
		callback.OnConnectionFailed(errorMessage);
	}

	/// <summary>
	/// Payment services call back into this service, and here that restarts the ping loop instead
	/// of forwarding to the game's listener; stopping by name works because PingCoroutine is
	/// started by name.
	/// </summary>
	public void OnAuthorizationSuccessSaveReady()
	{
		StopCoroutine("PingCoroutine");
		StartCoroutine("PingCoroutine");
	}

	/// <summary>
	/// Applies a bonus to the loaded save; true means it may leave the queue. Rubies are not
	/// applied and return false. Stars and gold need a loaded save, else false. Items parse their
	/// kind from the bonus name with an amount of at least 1; a bad name is logged and still
	/// returns true, so it is dropped. Other reward types throw.
	/// </summary>
	private static bool ApplyBonusOnStartup(BonusResponse bonus)
	{
		switch (bonus.rewardType)
		{
			case RewardType.RUBIES:
			{
				break;
			}
			case RewardType.STARS:
			{
				SessionPlayer current = Session.LoadSave(false);
				if (current != null)
				{
				    current.AssignBoughtStars(bonus.amount);
					Session.SoftSave();
                    return true;
				}
			    return false;
			}
			case RewardType.GOLD:
			{
				SessionPlayer current = Session.LoadSave(false);
				if (current != null)
				{
					current.AddBonusGold(bonus.amount);
					Session.SoftSave();
                    return true;
				}
                return false;
			}
			case RewardType.ITEM:
            {
                try
                {
                    SessionPlayer current = Session.LoadSave(false);
                    if (current != null)
                    {
                        ArtifactKind kind = (ArtifactKind) Enum.Parse(typeof (ArtifactKind), bonus.name);
                        Artifact artifact = current.CreateArtifact(kind,
                            Mathf.Max(1, bonus.amount),
                            null);
                        current.CollectArtifact(artifact, ArtifactCollectType.GotAsGift, true);
                        Session.SoftSave();
                        return true;
                    }
                    return false;
                }
			    catch (Exception e)
			    {
			        Debug.LogError("Wrong artifact name in bonus:" + bonus.name + " exception:" + e);
			    }
                return true;
            }
			default:
				throw new ArgumentOutOfRangeException();
		}
	    return false;
	}

	public void OnRubiesChanged()
	{
		if (callback != null)
		{
			callback.OnRubiesChanged();
		}
	}

	public void OnLoadFromBackup()
	{
		callback.OnLoadFromBackup();
	}

	public void OnFriendsReceived()
	{
		callback.OnFriendsReceived();
	}

	public void OnPaymentSystemInit()
	{
		callback.OnPaymentSystemInit();
	}

	/// <summary>
	/// Friends keyed by uid; UpdateFriends keeps it in step with the server list.
	/// </summary>
	private Dictionary<string, FriendInfo> ourFriends = new Dictionary<string, FriendInfo>();

	/// <summary>
	/// Returns a copy, so callers can change the list freely.
	/// </summary>
	public List<FriendInfo> GetFriends()
	{
		if (ourFriends == null)
		{
			return new List<FriendInfo>();
		}
		return new List<FriendInfo>(ourFriends.Values);
	}

	public int GetFriendsCount()
	{
		if (ourFriends != null)
		{
			return ourFriends.Count;
		}
		return 0;
	}

	public bool FriendExists(string friendUid)
	{
		if (string.IsNullOrEmpty(friendUid))
		{
			Debug.Log("Trying to search for empty friend!");
			return false;
		}
		if (ourFriends != null && ourFriends.ContainsKey(friendUid))
		{
			return true;
		}

		return false;
	}

	public FriendInfo GetFriendInfo(string friendUid)
	{
		if (FriendExists(friendUid))
		{
			return ourFriends[friendUid];
		}

		return null;
	}

	/// <summary>
	/// Removes friends missing from the new list and adds ones not yet known; existing entries keep
	/// their current objects, so flags such as online set earlier stay. The listener is notified at
	/// the end.
	/// </summary>
	public void UpdateFriends(List<FriendInfo> friends)
	{
		if (ourFriends == null)
		{
			ourFriends = new Dictionary<string, FriendInfo>();
		}

		List<FriendInfo> removeFriendsList = new List<FriendInfo>();

		//find our friends, which are no longer in the list to remove them
		foreach (var pair in ourFriends)
		{
			bool foundFriend = false;
			foreach (FriendInfo reFriends in friends)
			{
				if (reFriends.uid == pair.Key)
				{
					foundFriend = true;
					break;
				}
			}

			if (!foundFriend)
			{
				removeFriendsList.Add(pair.Value);
			}
		}

		foreach (var removeFriend in removeFriendsList)
		{
			Debug.LogWarning("Removing friend:" + removeFriend.name);
			ourFriends.Remove(removeFriend.uid);
		}

		if (friends != null)
		{
			Debug.LogWarning("Adding new friends:" + friends.Count);
			foreach (FriendInfo friend in friends)
			{
				if (!FriendExists(friend.uid))
				{
					ourFriends.Add(friend.uid, friend);
				}
			}
		}
		else
		{
			Debug.LogWarning("No new friends found, NRE");
		}

		OnFriendsReceived();
	}

	/// <summary>
	/// Converts synced friends into FriendInfo records with uid, names and photo, then applies them
	/// like a server list.
	/// </summary>
	public void UpdateFriends(List<SyncFriend> syncFriends)
	{
		List<FriendInfo> friendInfos = new List<FriendInfo>();
		foreach (var syncFriend in syncFriends)
		{
			friendInfos.Add(new FriendInfo() { uid = syncFriend.uid, name = syncFriend.name, lastName = syncFriend.lastName, photo = syncFriend.photo });
		}
		UpdateFriends(friendInfos);
	}

	/// <summary>
	/// Marks every returned uid that is a known friend as online; no friend is set back to offline
	/// here.
	/// </summary>
	public void UpdateFriendsOnlineStatus()
	{
		StartCoroutine(SendPostRequest(IsFriendsOnlineRequest(), www =>
		{
			var response = WWWRequestEncoder.DecodeResponse<IsFriendsRegisteredResponse>(www);
			foreach (var uid in response.uids)
			{
				if (FriendExists(uid))
				{
					FriendInfo friendInfo = GetFriendInfo(uid);
					friendInfo.online = true;
				}
			}
		}));
	}

	public void InviteFriends()
	{
		paymentService.InviteFriends();
	}

	public void InventoryGive(Artifact artifact)
	{
		StartCoroutine(SendPostRequest(GetInventoryGiveRequest(artifact.ArtifactKind.ToString(), artifact.expireDate),
			request =>
			{
			}));
	}

	private Request GetInventoryGiveRequest(string itemName, DateTime? duration)
	{
		if (currentAuth == null) return null;
		var request = new InventoryGiveRequest(itemName, duration);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	///     Starts the integration system, which selects a lobby server and
	///     initializes PaymentService
	/// </summary>
	/// <param name="aCallback">A callback.</param>
	public void StartSystem(IntegrationCallback aCallback)
	{
		StartCoroutine(StartSystemCoroutine(aCallback));
	}

	/// <summary>
	/// Without server auth the lobby step is skipped. Otherwise the lobby list is fetched and one
	/// host is chosen by the device id's hash modulo the host count, so a device keeps its lobby
	/// while the list stays the same. Example: hash -7 with 3 hosts picks index 1. A failed fetch
	/// keeps the default address, and Init runs in every path.
	/// </summary>
	public IEnumerator StartSystemCoroutine(IntegrationCallback aCallback)
	{

		Debug.Log("Starting integration system...");
		if (PartnerSetup.CurrentPartnerConfig.AuthDisabled)
		{
			Session.IntegrationService.Init(aCallback);
			yield break;
		}

        // The random query value makes each request URL distinct so a cached list is not reused.
        string url = GlobalSetup.LobbyServersUrl + "?" + Random.Range(Int32.MinValue, Int32.MaxValue);
		WWW lobbies = new WWW(url);
		yield return lobbies;
		if (string.IsNullOrEmpty(lobbies.error))
		{
			LInfo responseObject = LInfo.Deserialize(lobbies.text);
			if (responseObject != null)
			{
				List<HostInfo> hostInfos = responseObject.s;
				if (hostInfos.Count > 0)
				{
					GlobalSetup.LobbyServerAddress = hostInfos[Mathf.Abs(Encryption.HashInt(GlobalSetup.DeviceID))%hostInfos.Count].url + "/rest/";
				}
				// Payments use the same lobby as everything else.
				GlobalSetup.LobbyServerAddressPayments = GlobalSetup.LobbyServerAddress;
				Debug.LogWarning("Choosed lobby:" + GlobalSetup.LobbyServerAddress);
			}
			else
			{
				Debug.LogError("Failed to fetch list of lobbies at " + GlobalSetup.LobbyServersUrl);
			}
		}
		else
		{
			Debug.LogError("Failed to fetch list of lobbies, using default");
		}

		Session.IntegrationService.Init(aCallback);
	}

	/// <summary>
	/// Each Share method builds its share object and hands it to the payment service's stream
	/// publishing with the automatic flag.
	/// </summary>
	public void ShareLevelUp(int level, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectLevelUp(level), automatic);
	}

	public void ShareBonus(BonusResponse bonusResponse, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectBonus(bonusResponse), automatic);
	}

	public void ShareWin(int starsCount, DifficultyLevel difficultyLevel, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectWin(starsCount, difficultyLevel), automatic);
	}

	public void ShareCollectArtifact(Artifact artifact, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectCollectArtifact(artifact), automatic);
	}

	public void ShareUnlock(MonsterKind monsterKind, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUnlockMonster(monsterKind), automatic);
	}

	public void ShareUpgrade(MonsterKind monsterKind, int level, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUpgradeMonster(monsterKind, level), automatic);
	}

	public void ShareUnlock(SpellKind spellKind, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUnlockSpell(spellKind), automatic);
	}

	public void ShareUpgrade(SpellKind spellKind, int level, bool automatic)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUpgradeSpell(spellKind, level), automatic);
	}

	public void ShareUnlock(BuildingKind buildingKind, bool automatic = false)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUnlockBuilding(buildingKind), automatic);
	}

	public void ShareUpgrade(BuildingKind buildingKind, int level, bool automatic = false)
	{
		paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUpgradeBuilding(buildingKind, level), automatic);
	}

	public void UpdateLastLevel(int index, Campaign currentCampaign, bool win = false)
	{
		StartCoroutine(SendPostRequest(GetLevelDoneRequest(index, currentCampaign, win), request =>
		{
		}));
	}

	/// <summary>
	/// Unity message; on pause it asks for a notification when lives are full, only when lives are
	/// empty.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			NotifyWhenLivesFull(true);
		}
	}

	public void NotifyWhenLivesFull(bool onlyWhenEmpty)
	{
		if (Session.PaymentServiceExists())
		{
			paymentService.NotifyWhenLivesFull(onlyWhenEmpty);
		}
	}

	public void RegisterMultiplayerGameServer(string gameId)
	{
		multiplayerState.multiplayerCallback.OnRegisterGameServerMode(gameId);
	}

	public void RegisterConnectClientMode(string gameId)
	{
		multiplayerState.multiplayerCallback.OnRegisterConnectedClientMode(gameId);
	}

	public void ReceivedMemoryWarning(string message)
	{
		SdUtils.SoftMemoryClean();
	}


	/// <summary>
	/// These lookups return 0 and log a warning when the partner config has no price for the item.
	/// </summary>
	internal static int GetItemValue(ItemType type)
	{
		ItemCost itemCost;
		if (PartnerSetup.CurrentPartnerConfig.Prices.TryGetValue(type, out itemCost)) return itemCost.GetValue();

		Debug.LogWarning("Unable to find currentParter config price for " + type + " while getting Item Value");
		return 0;
	}

	internal static int GetItemBonusValue(ItemType type)
	{
		ItemCost itemCost;
		if (PartnerSetup.CurrentPartnerConfig.Prices.TryGetValue(type, out itemCost)) return itemCost.bonusRubies;

		Debug.LogWarning("Unable to find currentParter config price for " + type + " while getting Bonus Ruby Value");
		return 0;
	}

	internal static int GetItemBaseValue(ItemType type)
	{
		ItemCost itemCost;
		if (PartnerSetup.CurrentPartnerConfig.Prices.TryGetValue(type, out itemCost)) return itemCost.baseRubies;

		Debug.LogWarning("Unable to find currentParter config price for " + type + " while getting Base Ruby Value");
		return 0;
	}

	/// <summary>
	/// The first case adds a new payment component that wraps the previous service and receives the
	/// local save, its description and hash; the second re-initialises the current service. Init
	/// here receives the game's listener, where Init and ReInitPayments pass this service.
	/// </summary>
	public void SwitchPaymentSystem(PartnerKind partnerKind)
	{
		Debug.Log("Switching payment system to: " + partnerKind);
		switch (partnerKind)
		{
			case PartnerKind.OkAndroid:
			{
			    var oldPaymentService = paymentService;
                SessionPlayer saveProgress = Session.LoadSave(false);
				string localDescription = SessionPlayer.LoadDescription(string.Empty);
				string localSaveHash;saveProgress.GetSaveTextAndHash(out localSaveHash);

				paymentService = gameObject.AddComponent<OkAndroidPaymentService>();

				var okPaymentService = ((OkAndroidPaymentService) paymentService);
				okPaymentService.localProgress = saveProgress;
				okPaymentService.localDescription = localDescription;
				okPaymentService.localHash = localSaveHash;


				okPaymentService.paymentService = (AbstractPaymentService) oldPaymentService;
				paymentService.Init(defaultPurchaseCallback, callback, null);

				break;
			}
			case PartnerKind.Facebook:
			{
				SessionPlayer saveProgress = Session.LoadSave(false);
				string localDescription = SessionPlayer.LoadDescription(string.Empty);
				string localSaveHash;saveProgress.GetSaveTextAndHash(out localSaveHash);

                paymentService.Init(defaultPurchaseCallback, callback, null);
			    break;
			}
			default:
				Debug.LogError("Unknown partner kind " + partnerKind);
				break;
		}

	}

	private PurchaseCallback defaultPurchaseCallback = DefaultPurchaseCallback.PurchaseMade;

	public bool IsPremiumAccount()
	{
		return HasEnchant(WealthType.PREMIUM_ACCOUNT);
	}


	/// <summary>
	/// Only duel and ranked games have an opponent; other types log and return null.
	/// </summary>
	public FriendInfo GetOpponentInfo()
	{
		if (multiplayerState != null)
		{
			if (multiplayerState.GameType == MultiplayerGameType.Duel)
			{
				return multiplayerState.opponentInfo;
			}
			else if (multiplayerState.GameType == MultiplayerGameType.Ranked)
			{
				return multiplayerState.opponentInfo;
			}
			else
			{
				Debug.Log("Nety infi o sopernike: " + multiplayerState.GameType);
			}
		}
		return null;
	}

	/// <summary>
	/// Stores null when the uid is not in the friend list; multiplayerState must already exist.
	/// </summary>
	public void SetOpponentInfo(string friendUid)
	{
		multiplayerState.opponentInfo = GetFriendInfo(friendUid);
	}

	public bool IsLivesOk()
	{
		Debug.Log("LIVES: " + Get(WealthType.LIVES));
		return IsPremiumAccount() || Get(WealthType.LIVES) > 0;
	}

	/// <summary>
	/// Unlike most builders there is no auth check, so without auth WrapRequest throws.
	/// </summary>
	public Request GetListMyDivisionRequest()
	{
		var request = new ListMyDivisionRequest();
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Achievement ids are "unlock_" plus the lower-case kind, cut to 32 characters, so kind names
	/// longer than 25 characters lose their tail.
	/// </summary>
	public Request GetUnlockAchievementRequest(Artifact artifact)
	{
		string id = "unlock_" + artifact.ArtifactKind.ToString().ToLower();
		if (id.Length > 32)
		{
			id = id.Substring(0, 32);
		}
		var request = new UnlockAchievementRequest(id, 1);
		WrapRequest(request);
		return request;
	}

	public Request GetUnlockAchievementRequest(BuildingKind kind)
	{
		string id = "unlock_" + kind.ToString().ToLower();
		if (id.Length > 32)
		{
			id = id.Substring(0, 32);
		}
		var request = new UnlockAchievementRequest(id, 1);
		WrapRequest(request);
		return request;
	}

	public Request GetUnlockAchievementRequest(MonsterKind monster)
	{
		string id = "unlock_" + monster.ToString().ToLower();
		if (id.Length > 32)
		{
			id = id.Substring(0, 32);
		}
		var request = new UnlockAchievementRequest(id, 1);
		WrapRequest(request);
		return request;
	}

	public Request GetUnlockAchievementRequest(SpellKind spell)
	{
		string id = "unlock_" + spell.ToString().ToLower();
		if (id.Length > 32)
		{
			id = id.Substring(0, 32);
		}
		var request = new UnlockAchievementRequest(id, 1);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// The id is the lower-case campaign plus "_levels", also cut to 32 characters, with the level
	/// index sent as the value.
	/// </summary>
	public Request GetUnlockAchievementRequest(Campaign currentCampaign, int levelIndex)
	{
		string id = currentCampaign.ToString().ToLower()+"_levels";
		if (id.Length > 32)
		{
			id = id.Substring(0, 32);
		}
		var request = new UnlockAchievementRequest(id, levelIndex);
		WrapRequest(request);
		return request;
	}

	/// <summary>
	/// Shares with automatic set for every non-neutral artifact plus UltimateRuby, the building of
	/// each role except None and Main for both races, the spells from TiersSetup.GetSpells with 4,
	/// and all owned monsters of both races.
	/// </summary>
	public void CheatUnlockAllAchievements()
	{
		foreach (var artifactKindArtifactsConfigPair in ArtifactsSetup.Artifacts)
		{
			if (artifactKindArtifactsConfigPair.Value.Race != Race.Neutral)
			{
				ShareCollectArtifact(new Artifact(artifactKindArtifactsConfigPair.Key), true);
			}
		}
		ShareCollectArtifact(new Artifact(ArtifactKind.UltimateRuby), true);

		foreach (BuildingRole role in Enum.GetValues(typeof(BuildingRole)))
		{
			if (role == BuildingRole.None) continue;
			if (role == BuildingRole.Main) continue;
			BuildingKind buildingKind = BuildingsSetup.GetBuildingKind(Race.Human, role);
			ShareUnlock(buildingKind, true);
			buildingKind = BuildingsSetup.GetBuildingKind(Race.Nature, role);
			ShareUnlock(buildingKind, true);
		}

		foreach (SpellKind spell in TiersSetup.GetSpells(Race.Human, 4))
		{
			ShareUnlock(spell, true);
		}

		foreach (SpellKind spell in TiersSetup.GetSpells(Race.Nature, 4))
		{
			ShareUnlock(spell, true);
		}

		foreach (MonsterKind monster in TiersSetup.GetMonsters(Race.Human, MonsterKindComparer.Ownership))
		{
			ShareUnlock(monster, true);
		}

		foreach (MonsterKind monster in TiersSetup.GetMonsters(Race.Nature, MonsterKindComparer.Ownership))
		{
			ShareUnlock(monster, true);
		}
	}

	public bool CanLoginWithFacebook()
	{
		if (paymentService == null)
		{
			Debug.Log("No payments, CanLoginWithFacebook=false");
			return false;
		}
		return paymentService.CanLoginWithFacebook();
	}

	public bool CanLoginWithOk()
	{
		if (paymentService == null) return false;
		return paymentService.CanLoginWithOk();
	}

	/// <summary>
	/// Zero when there is no own profile.
	/// </summary>
	public int GetMyRank()
	{
		if (GetMyInfo() != null)
		{
			return GetMyInfo().GetRank();
		}
		return 0;
	}

	public string GetMyPhoto()
	{
		return Session.IntegrationService.GetMyInfo().photo;
	}

	public League GetMyLeague()
	{
		int rank = GetMyRank();
		League myLeague = ConvertRankToLeague(rank);
		return myLeague;
	}

	/// <summary>
	/// Leagues start at a rating of 1000 and span 200 points each, up to league 5.
	/// </summary>
	private const int LeagueStep = 200;
	private const int StartLeagueRating = 1200;

	/// <summary>
	/// Example: rank 1450 gives 450 / 200 = 2. Ranks below 1200 give league 0 since integer
	/// division truncates toward zero and the result is clamped to 0..5; 2100 gives 5.
	/// </summary>
	internal static League ConvertRankToLeague(int rank)
	{
		int tmp = (rank - 1000)/LeagueStep;
		int tmp1 = Math.Min(5, Math.Max(0, tmp));
		League myLeague = (League) tmp1;
		return myLeague;
	}

	/// <summary>
	/// Inverse of ConvertRankToLeague: league 0 shows "0+", league n shows 1200 + (n - 1) * 200, so
	/// league 2 shows "1400+", the lowest rank that maps to league 2.
	/// </summary>
	internal static string ConvertLeagueToMinRank(League league)
	{
		int intLeague = (int) league;
		if (intLeague == 0)
		{
			return "0+";
		}
		return StartLeagueRating + (intLeague - 1)*LeagueStep+"+";
	}

	public bool OnAppQuit()
	{
		return paymentService.OnExit();
	}

	/// <summary>
	/// The argument is ignored.
	/// </summary>
	public void CloseApplication(string dummy)
	{
		Application.Quit();
	}

	public string GetClientSystemUid()
	{
		return paymentService.GetClientSystemId();
	}

	public void ListMyDivisonMembers(Action<MemberListResponse> callback)
	{
		StartCoroutine(SendPostRequest(GetListMyDivisionRequest(), request =>
		{
			var response = WWWRequestEncoder.DecodeResponse<MemberListResponse>(request);
			callback.Invoke(response);
		}));
	}

    /// <summary>
    /// This builds and wraps the request without an auth check, so WrapRequest throws when
    /// unauthorized. A valid reply becomes a one-time bonus with the card id, shown and applied
    /// through ShowPopupAndApplyBonus with an empty recheck action; a null reply shows the invalid
    /// card popup.
    /// </summary>
    public void ActivateGiftCard(string cardid)
    {
        ActivateGiftRequest request = new ActivateGiftRequest(cardid);
        WrapRequest(request);
        StartCoroutine(SendPostRequest(request, www =>
        {
            var response = WWWRequestEncoder.DecodeResponse<ActivateGiftResponse>(www);
			if (response != null)
			{
                Reward reward = new Reward(response.rewardType, response.amount);
            	BonusResponse bonus = new BonusResponse(new OneTimeBonus(cardid, reward), reward);
                ShowPopupAndApplyBonus(() =>
                {
                }, bonus);
			}
			else
			{
                GuiBase.ConfirmPopup(Localization.Get("InvalidCardNumber"), string.Empty, null);
			}
        }));
    }
}
