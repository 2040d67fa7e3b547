/*
 * Turns a Boomlagoon JsonObject into a typed object chosen by a string label, so code that holds
 * only parsed JSON and a type name can rebuild the matching message or data object. The single
 * static method compares the label against a fixed set of names. It hands the same JsonObject to
 * that type's own static DeserializeJson and returns the result as object. It keeps no state, so
 * calls need no particular order and share nothing. A label outside the set is logged to the Unity
 * console and produces null.
 */
using Boomlagoon.JSON;

public static class AutoJsonDecoder
{
	/// <summary>
	/// Returns the chosen type's DeserializeJson result unchanged but typed as object, so callers
	/// cast it to the type that matches typeHint. For example, typeHint "Transaction" yields
	/// whatever Transaction.DeserializeJson builds from json. This method reads none of json's
	/// fields itself and only passes it through.
	/// </summary>
	public static object DeserializeJson(JsonObject json, string typeHint)
	{
		// Matching is exact and case-sensitive on the whole string, so "transaction" or
		// "Transaction " with a trailing space hits no case and falls to default. A null typeHint
		// also reaches default, because no case is written for null.
		switch(typeHint)
		{
		// Each case forwards to a static method of the same name on the type spelled by the label.
		// A type is reachable through this method only once a case with its exact name is present.
		case "SessionPlayer":
			return SessionPlayer.DeserializeJson(json);
		case "SessionProgress":
			return SessionProgress.DeserializeJson(json);
		case "Artifact":
			return Artifact.DeserializeJson(json);
		case "ServerSynchronizedWealth":
			return ServerSynchronizedWealth.DeserializeJson(json);
		case "BonusHistory":
			return BonusHistory.DeserializeJson(json);
		case "InitPayment":
			return InitPayment.DeserializeJson(json);
		case "AuthorizationInfo":
			return AuthorizationInfo.DeserializeJson(json);
		case "SaveLogInfo":
			return SaveLogInfo.DeserializeJson(json);
		case "ShareLevelRequest":
			return ShareLevelRequest.DeserializeJson(json);
		case "GetWealthRequest":
			return GetWealthRequest.DeserializeJson(json);
		case "CancelGameRequest":
			return CancelGameRequest.DeserializeJson(json);
		case "ShareUnlockRequest":
			return ShareUnlockRequest.DeserializeJson(json);
		case "ChangeUidRequest":
			return ChangeUidRequest.DeserializeJson(json);
		case "ReferralRequest":
			return ReferralRequest.DeserializeJson(json);
		case "SyncFriendsRequest":
			return SyncFriendsRequest.DeserializeJson(json);
		case "SyncMyInfoRequest":
			return SyncMyInfoRequest.DeserializeJson(json);
		case "IsFriendsRegisteredRequest":
			return IsFriendsRegisteredRequest.DeserializeJson(json);
		case "IsFriendsOnlineRequest":
			return IsFriendsOnlineRequest.DeserializeJson(json);
		case "InventoryGiveRequest":
			return InventoryGiveRequest.DeserializeJson(json);
		case "LevelDoneRequest":
			return LevelDoneRequest.DeserializeJson(json);
		case "BonusRequest":
			return BonusRequest.DeserializeJson(json);
		case "GetChatRequest":
			return GetChatRequest.DeserializeJson(json);
		case "GetFriendInfoRequest":
			return GetFriendInfoRequest.DeserializeJson(json);
		case "GiftRequest":
			return GiftRequest.DeserializeJson(json);
		case "SendMessageRequest":
			return SendMessageRequest.DeserializeJson(json);
		case "PingRequest":
			return PingRequest.DeserializeJson(json);
		case "PlayerInfoRequest":
			return PlayerInfoRequest.DeserializeJson(json);
		case "RegisterRequest":
			return RegisterRequest.DeserializeJson(json);
		case "AskForGameRequest":
			return AskForGameRequest.DeserializeJson(json);
		case "SaveProgressRequest":
			return SaveProgressRequest.DeserializeJson(json);
		case "DuelRequest":
			return DuelRequest.DeserializeJson(json);
		case "LoginToken":
			return LoginToken.DeserializeJson(json);
		case "PlayerInfoResponse":
			return PlayerInfoResponse.DeserializeJson(json);
		case "AddInventoryItem":
			return AddInventoryItem.DeserializeJson(json);
		case "DuelAccept":
			return DuelAccept.DeserializeJson(json);
		case "GiftResponse":
			return GiftResponse.DeserializeJson(json);
		case "FriendInfoResponse":
			return FriendInfoResponse.DeserializeJson(json);
		case "SaveProgressState":
			return SaveProgressState.DeserializeJson(json);
		case "TransactionContainer":
			return TransactionContainer.DeserializeJson(json);
		case "BonusResponse":
			return BonusResponse.DeserializeJson(json);
		case "SyncFriend":
			return SyncFriend.DeserializeJson(json);
		case "DuelCreateResponse":
			return DuelCreateResponse.DeserializeJson(json);
		case "GameStatusUpdateRequest":
			return GameStatusUpdateRequest.DeserializeJson(json);
		case "ReportTransactionsRequest":
			return ReportTransactionsRequest.DeserializeJson(json);
		case "UnlockAchievementRequest":
			return UnlockAchievementRequest.DeserializeJson(json);
		case "DuelInvite":
			return DuelInvite.DeserializeJson(json);
		case "Transaction":
			return Transaction.DeserializeJson(json);
		case "P":
			return P.DeserializeJson(json);
		case "ChangeUidResponse":
			return ChangeUidResponse.DeserializeJson(json);
		case "ChatMsg":
			return ChatMsg.DeserializeJson(json);
		case "IsFriendsRegisteredResponse":
			return IsFriendsRegisteredResponse.DeserializeJson(json);
		case "LInfo":
			return LInfo.DeserializeJson(json);
		case "HostInfo":
			return HostInfo.DeserializeJson(json);
		case "SaveTransaction":
			return SaveTransaction.DeserializeJson(json);
		case "SaveTransactions":
			return SaveTransactions.DeserializeJson(json);
		case "W":
			return W.DeserializeJson(json);
		case "Payment":
			return Payment.DeserializeJson(json);
		case "AuthRequest":
			return AuthRequest.DeserializeJson(json);
		case "AuthRequestWithData":
			return AuthRequestWithData.DeserializeJson(json);
		case "DuelCommand":
			return DuelCommand.DeserializeJson(json);
		case "Error":
			return Error.DeserializeJson(json);
		case "GetFriendsResponse":
			return GetFriendsResponse.DeserializeJson(json);
		case "FriendInfo":
			return FriendInfo.DeserializeJson(json);
		case "BonusHistoryHolder":
			return BonusHistoryHolder.DeserializeJson(json);
		case "GameServerDescription":
			return GameServerDescription.DeserializeJson(json);
		case "CheckGame":
			return CheckGame.DeserializeJson(json);
		case "Init":
			return Init.DeserializeJson(json);
		case "DuelCancel":
			return DuelCancel.DeserializeJson(json);
		case "DuelFinish":
			return DuelFinish.DeserializeJson(json);
		case "DuelStart":
			return DuelStart.DeserializeJson(json);
		case "DuelDeny":
			return DuelDeny.DeserializeJson(json);
		case "GetFriendsRequest":
			return GetFriendsRequest.DeserializeJson(json);
		case "LoadSaveRequest":
			return LoadSaveRequest.DeserializeJson(json);
		case "SaveInfoRequest":
			return SaveInfoRequest.DeserializeJson(json);
		case "ActivateGiftRequest":
			return ActivateGiftRequest.DeserializeJson(json);
		case "ListMyDivisionRequest":
			return ListMyDivisionRequest.DeserializeJson(json);
		case "DuelGetInvite":
			return DuelGetInvite.DeserializeJson(json);
		// Reached for any label not listed above, including null and the empty string.
		default:
            // When typeHint is null, the concatenation treats it as empty text, so the message
            // simply ends after "hint " instead of throwing.
            UnityEngine.Debug.LogError("Unknown type hint " + typeHint);
            // Callers get null rather than an exception, so they must test the result before using
            // it. The error log is the only record of the unknown label.
            return null;
		}
	}
}
