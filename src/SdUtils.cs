/*
 * Static helpers for screen-to-world conversion, sprite-name building, time scale and throttled
 * memory cleanup. SoftMemoryClean runs CleanMemory only when its timer has ended, and the shared
 * CleanNumber counter decides which of the heavier steps run. The SetPosition overloads all pass
 * through to the Transform versions, which write localPosition.
 */
using UnityEngine;
using System;

internal static class SdUtils
{
	/// <summary>
	/// Throttles SoftMemoryClean; each successful clean replaces it with new RealTimer(30).
	/// </summary>
	static RealTimer lastMemoryCleanTimer = new RealTimer();
	/// <summary>
	/// Counts CleanMemory runs; the low-memory message, the pool clear and the asset unload are
	/// keyed on its multiples.
	/// </summary>
	static int CleanNumber;

	/// <summary>
	/// Casts a ray through the scaled screen point onto the plane at depth z; the Raycast result is
	/// ignored, so a ray parallel to the plane returns its own origin.
	/// </summary>
	public static Vector3 ScreenToGame(Vector3 position, float z)
	{
		Ray ray = The.camera.ScreenPointToRay(ScreenToCamera(position));
		Plane plane = new Plane(Vector3.back, new Vector3(0, 0, z));
		
		float distance; 
		plane.Raycast(ray, out distance); 
		return ray.GetPoint(distance);
	}

	public static Vector3 ScreenToWorldAtCamera(Vector3 position)
	{
		return The.camera.ScreenToWorldPoint(position);
	}

	/// <summary>
	/// Undoes the UI camera scale: with CameraScale 2, (200, 100) becomes (100, 50). A Vector3
	/// argument loses its z here.
	/// </summary>
	public static Vector2 ScreenToCamera(Vector2 position)
	{
		return new Vector2(position.x / The.ui.CameraScale, position.y / The.ui.CameraScale);
	}

	public static bool AllowResourceLoad()
	{
		return Application.loadedLevelName != "Loader" && Application.loadedLevelName != "ResourcesLoadStub";
	}

	public static string GetSpriteName(MonsterKind monsterKind, string type = "icon90")
	{
		return monsterKind.ToString().ToLower() + "-monster-" + type;
	}

	public static string GetSpriteName(SpellKind spellKind, string type = "icon90", int stage = 0)
	{
		if (stage == 0)
		{
			return spellKind.ToString().ToLower() + "-spell-" + type;
		}

		// Stages above 6 are clamped, so stage 9 gives "<kind>-stage6-spell-icon90".
		return spellKind.ToString().ToLower() + "-stage" + Math.Min(stage, 6) + "-spell-" + type;
	}

	public static string GetSpriteName(BuildingKind buildingKind, string type = "icon90")
	{
		return buildingKind.ToString().ToLower() + "-building-" + type;
	}

	public static MonsterKind RaceMonster(Race currentRace)
	{
		// Race.None yields UnknownMonster, while a race absent from HeroMonster yields
		// MonsterKind.None after a warning, so callers can tell the two apart.
		if (currentRace == Race.None)
		{
			return MonsterKind.UnknownMonster;
		}

		if (MultiplayerSetup.HeroMonster.ContainsKey(currentRace))
		{
			return MultiplayerSetup.HeroMonster[currentRace];
		}

		Debug.LogWarning("Not found kind for race:" + currentRace);
		return MonsterKind.None;
	}

	public static string GenerateMyName()
	{
		return Localization.Get("UnknownNick") + UnityEngine.Random.Range(0, 999);
	}

	public static bool SoftMemoryClean()
	{
		// Returns true only when the timer had ended and a clean ran; otherwise nothing happens.
		if (lastMemoryCleanTimer.IsEnded())
		{
			lastMemoryCleanTimer = new RealTimer(30);
			CleanMemory();
			// CleanMemory has already incremented CleanNumber, so the message shows on the 3rd,
			// 6th, 9th clean and so on.
			if (CleanNumber % 3 == 0)
				The.ui.messages.Add(Localization.Get("LowMemory"), MessageKind.SubCentred, "LowMemory", 5);

			return true;
		}
		return false;
	}

	static void CleanMemory()
	{
		CleanNumber++;

		long oldMem = System.GC.GetTotalMemory(false);
		GC.Collect(2, GCCollectionMode.Forced);
		Debug.Log("GC " + (GC.GetTotalMemory(false) - oldMem) + " try " + CleanNumber);

		// On every 14th clean both blocks run, pool clear first, since 14 is also a multiple of 7.
		if (CleanNumber % 14 == 0)
		{
			Debug.Log("ObjectPool.Clear()");
			ObjectPool.Clear();
		}
		if (CleanNumber % 7 == 0)
		{
			PrefabLibrary.Purge();
			ResourceBase.Purge();
			Debug.Log("Resources.UnloadUnusedAssets()");
			Resources.UnloadUnusedAssets();
		}
	}

	public static void SetTimeScale(float i, bool setGameTimeScale = false)
	{
		Time.timeScale = i;
		if (setGameTimeScale)
		{
			SetGameTimeScale(i);
		}
	}

	public static void SetGameTimeScale(float i)
	{
		if (The.gameLogic != null)
		{
			The.gameLogic.GameTimeScale = i;
		}
	}

	public static void ResetTimeScale()
	{
		SetTimeScale(1, true);
		if (The.gameLogic != null)
		{
			The.gameLogic.ResetPause();
		}
	}

	public static void PlaySound(AudioClip sound)
	{
		NGUITools.PlaySound(sound, UIUtils.GetSoundsVolume());
	}

	public static string ToStringTime(float duration)
	{
		// Seconds are not zero-padded: 65 gives "1:5" and 600 gives "10:0".
		return "" + (int)(duration / 60) + ":" + (int)(duration % 60);
	}

	/// <summary>
	/// Gives the pivot as a fraction of widget size: x is 0, 0.5 or 1 from left to right, and y is
	/// 1, 0.5 or 0 from top to bottom, so TopRight gives (1, 1).
	/// </summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 vector2 = Vector2.zero;

		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom)
		{
			vector2.x = 0.5f;
		}

		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight)
		{
			vector2.x = 1;
		}

		else
		{
			vector2.x = 0;
		}


		// NGUI face the y opposite direction from Unity converted positions
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right)
		{
			vector2.y = 0.5f;
		}

		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight)
		{
			vector2.y = 1f;
		}

		else
		{
			vector2.y = 0;
		}

		return vector2;
	}

	public static void SetPosition(XmlSprite sprite, Vector2 newPos)
	{
		SetPosition(sprite.transform, newPos);
	}

	public static void SetPosition(this UnityEngine.UI.Image sprite, Vector2 newPos)
	{
		SetPosition(sprite.transform, newPos);
	}

	public static void SetPosition(UISprite sprite, Vector2 newPos)
	{
		SetPosition(sprite.transform, newPos);
	}

	public static void SetPosition(UILabel sprite, Vector2 newPos)
	{
		SetPosition(sprite.transform, newPos);
	}

	public static void SetPosition(XmlLabel sprite, Vector2 newPos)
	{
		SetPosition(sprite.transform, newPos);
	}

	public static void SetPosition(this UnityEngine.UI.Text sprite, Vector2 newPos)
	{
		SetPosition(sprite.transform, newPos);
	}

	public static void SetPosition(this GameObject sprite, Vector2 newPos)
	{
		SetPosition(sprite.transform, newPos);
	}

	public static void SetPosition(Transform spriteTransform, Vector2 newPos)
	{
		Vector3 vector3 = spriteTransform.localPosition;
		// Keeps the current local z and replaces only x and y.
		spriteTransform.localPosition = new Vector3(newPos.x, newPos.y, vector3.z);
	}

	public static void SetPosition(Transform spriteTransform, Vector3 newPos)
	{
		// Unlike the Vector2 overload, this also overwrites the local z.
		spriteTransform.localPosition = new Vector3(newPos.x, newPos.y, newPos.z);
	}

	public static void SetPosition(XmlSprite sprite, int x, int y)
	{
		Transform t = sprite.transform;
		SetPosition(t, new Vector2(x, y));
	}

	public static void SetPosition(this UnityEngine.UI.Image sprite, int x, int y)
	{
		Transform t = sprite.transform;
		SetPosition(t, new Vector2(x, y));
	}

	public static void SetSpriteName(GameObject findChild, string spriteName)
	{
		SetSpriteName(findChild.transform, spriteName);
	}

	public static void SetSpriteName(Transform findChild, string spriteName)
	{
		// Tries UISprite, then XmlSprite, then a uGUI Image; only the UISprite branch treats an
		// empty name specially, hiding the object instead of assigning the name.
		UISprite uiSprite = findChild.GetComponent<UISprite>();
		if (uiSprite != null)
		{
			if (spriteName != string.Empty)
			{
				uiSprite.spriteName = spriteName;
			}
			else
			{
				NGUITools.SetActive(uiSprite.gameObject, false);
			}
		}
		else
		{
			XmlSprite xmlSprite = findChild.GetComponent<XmlSprite>();
			if (xmlSprite != null)
			{
				xmlSprite.spriteName = spriteName;
			}
			else
			{
				
				UnityUIUtils.SetSpriteName(findChild.GetComponent<UnityEngine.UI.Image>(), spriteName);
			}
		}
	}

	public static string GetSpriteName(ResourceType resourceType, string type)
	{
		// A null or empty type gives "<resource>-icon" with no trailing dash.
		if (string.IsNullOrEmpty(type))
		{
			return resourceType.ToString().ToLower() + "-icon";
		}
		return resourceType.ToString().ToLower() + "-icon-" + type;
	}
}
