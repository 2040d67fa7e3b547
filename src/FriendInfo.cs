using System;
using System.Collections;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// A friend (or the player, or an opponent) as the friend lists show it; friendInfoResponse holds
/// the extra data fetched from the server on demand.
/// </summary>
public class FriendInfo
{
	public string uid;
	public string name;
	public string lastName;
	public string photo;
	public bool online;
	public FriendInfoResponse friendInfoResponse;

	public FriendInfo() {}

	public FriendInfo(OpponentInfoResponse opponent)
	{
		if (opponent == null) return;
		uid = string.Empty;
		name = opponent.name;
		photo = opponent.photo;
		friendInfoResponse = new FriendInfoResponse { name = opponent.name, rating = opponent.rating };
	}

	public string GetFullName()
	{
		return ((name ?? string.Empty) + " " + (lastName ?? string.Empty)).Trim();
	}

	public int GetRank()
	{
		return friendInfoResponse != null ? friendInfoResponse.rating : 0;
	}

	/// <summary>
	/// Calls back with the cached server data, or fetches it first when there is none or refresh is
	/// asked. Nothing is called back while no data can be had (not logged in, no uid).
	/// </summary>
	public void GetAdditionalData(Action<FriendInfoResponse, FriendInfo> callback, bool refresh)
	{
		if (friendInfoResponse != null && !refresh)
		{
			callback(friendInfoResponse, this);
			return;
		}
		if (string.IsNullOrEmpty(uid) || !Session.IntegrationServiceExists() || !Session.PaymentServiceExists())
		{
			if (friendInfoResponse != null) callback(friendInfoResponse, this);
			return;
		}
		Session.IntegrationService.GetFriendInfo(this, response =>
		{
			if (response != null)
			{
				friendInfoResponse = response;
				online = response.online;
			}
			if (friendInfoResponse != null) callback(friendInfoResponse, this);
		});
	}

	/// <summary>
	/// Shows the photo in texture once downloaded (loading is shown meanwhile); without a photo, or
	/// when the download fails, the face of the fallback unit is shown if there is one.
	/// </summary>
	public void GetPhoto(GameObject loading, UITexture texture, MonsterKind fallback, int width, int height)
	{
		if (texture == null) return;
		SetFallbackFace(texture, fallback);
		if (string.IsNullOrEmpty(photo) || !Session.IntegrationServiceExists())
		{
			if (loading != null) NGUITools.SetActive(loading, false);
			return;
		}
		if (loading != null) NGUITools.SetActive(loading, true);
		Session.IntegrationService.StartCoroutine(DownloadPhoto(loading, texture, fallback, width, height));
	}

	private IEnumerator DownloadPhoto(GameObject loading, UITexture texture, MonsterKind fallback, int width, int height)
	{
		WWW www = new WWW(photo);
		yield return www;
		if (loading != null) NGUITools.SetActive(loading, false);
		if (texture == null) yield break;
		if (string.IsNullOrEmpty(www.error) && www.texture != null)
		{
			texture.mainTexture = www.texture;
			texture.width = width;
			texture.height = height;
		}
		else
		{
			Debug.Log("Cannot load photo of " + GetFullName() + ": " + www.error);
			SetFallbackFace(texture, fallback);
		}
	}

	private static void SetFallbackFace(UITexture texture, MonsterKind fallback)
	{
		if (fallback == MonsterKind.None) return;
		Texture2D face = PrefabLibrary.GetFace(fallback.ToString().ToLower() + "-monster-icon300");
		if (face != null) texture.mainTexture = face;
	}

	/// <summary>
	/// The division row of this player at the given place. Hero race and level are known only for
	/// the local player; wins and losses are not part of the friend data.
	/// </summary>
	public PlayerLeagueData GetPlayerLeagueData(int place)
	{
		PlayerLeagueData data = new PlayerLeagueData
		{
			playerUid = uid,
			placeInDivision = place,
			playerRating = GetRank(),
			playerFullName = GetFullName(),
			playerBestHeroRace = Race.Human
		};
		SessionPlayer player = Session.sessionPlayer;
		if (player != null && Session.IntegrationServiceExists() && uid == Session.IntegrationService.GetClientUid())
		{
			data.playerBestHeroLevel = player.CurrentHeroLevel;
			data.playerBestHeroRace = player.Race;
		}
		return data;
	}

	public static FriendInfo DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new FriendInfo
		{
			uid = source.GetString("uid"),
			name = source.GetString("name"),
			lastName = source.GetString("lastName"),
			photo = source.GetString("photo"),
			online = source.GetBoolean("online"),
			friendInfoResponse = FriendInfoResponse.DeserializeJson(source.GetObject("info"))
		};
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"FriendInfo");
		if (uid != null) json.Add("uid", uid);
		if (name != null) json.Add("name", name);
		if (lastName != null) json.Add("lastName", lastName);
		if (photo != null) json.Add("photo", photo);
		if (online) json.Add("online", online);
		if (friendInfoResponse != null) json.Add("info", friendInfoResponse.SerializeJson());
		return json;
	}

	public override string ToString()
	{
		return string.Format("FriendInfo: {0} {1} ({2}), online {3}", name, lastName, uid, online);
	}
}
