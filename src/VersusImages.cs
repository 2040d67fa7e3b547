/*
 * Chooses and shows portrait textures for the versus screen, falling back to a related kind when a
 * kind has no image. A fixed table of related kinds is made two-way once, in the static
 * constructor. Lookups take the kind by ref, so callers see any kind that was substituted. Each
 * texture set has two variants, and a coin flip picks one; when both sides show the same
 * character, they get opposite variants.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Контроллер с картинками против
/// </summary>


public static class VersusImages
{
	static Dictionary<MonsterKind, MonsterKind> persReplacement = new Dictionary<MonsterKind, MonsterKind> {
		{ MonsterKind.AlienHero, MonsterKind.AlienHeroEnemy},
		{ MonsterKind.SteamHero, MonsterKind.SteamHeroEnemy},
		{ MonsterKind.Atara, MonsterKind.Elf},
		{ MonsterKind.ElfArcher, MonsterKind.ElfArcherBoss},
		{ MonsterKind.Ent, MonsterKind.EntBoss},
		{ MonsterKind.EntSmall, MonsterKind.EntBoss},
		{ MonsterKind.Scorpion, MonsterKind.ScorpionBoss},
		{ MonsterKind.ScorpionSmall, MonsterKind.ScorpionBoss},
		{ MonsterKind.Mastadont, MonsterKind.MastadontSmall},
		{ MonsterKind.MastadontSmall, MonsterKind.MastadontBoss}
	};
	//Обратная замена
	static VersusImages() {
		var newDicts = new Dictionary<MonsterKind, MonsterKind>();
		
		// Entries already added win: if Ent→EntBoss is reached before EntSmall→EntBoss, EntBoss
		// maps back to Ent.
		foreach(var monster in persReplacement) {
			if(!newDicts.ContainsKey(monster.Key))
				newDicts.Add(monster.Key, monster.Value);
			if(!newDicts.ContainsKey(monster.Value))
				newDicts.Add(monster.Value, monster.Key);
		}
		persReplacement = newDicts;
	}

	static bool IsSameChar(MonsterKind mon1, MonsterKind mon2)
	{
		if (mon1 == mon2)
			return true;
		MonsterKind monsterKind;
		// Also counts mon1 as the same character when it is mon2's replacement.
		if(persReplacement.TryGetValue(mon2, out monsterKind)) {
			return mon1 == monsterKind;
		}
		return false;
	}

	static bool SetTexture(UITexture holder, MonsterTextureAlternative textureSet, bool takeOriginal)
	{
		if (textureSet != null) {
			// The flag chooses between the set's two variants; MakePixelPerfect then sizes the
			// widget to that texture.
			holder.mainTexture = textureSet.GetCharTexture(takeOriginal);
			holder.MakePixelPerfect();
			NGUITools.SetActive(holder.gameObject, true);
			return true;
		} else {
			NGUITools.SetActive(holder.gameObject, false);
		}
		return false;
	}

	public static void SetTexture(UITexture holder, ref MonsterKind monsterKind, VersusImageKind versusImageKind)
	{
		var textureSet = GetTextureSet(ref monsterKind, versusImageKind);
		SetRandomTexture(holder, textureSet);
	}

	static MonsterTextureAlternative GetTextureSet(ref MonsterKind monsterKind, VersusImageKind versusKind)
	{
		var textureSet = PrefabLibrary.GetVersusImage(monsterKind, versusKind);
		// The kind is swapped to its alternative whenever one exists, even if that kind also has
		// no image.
		if (textureSet == null && GetAlternative(ref monsterKind))
			textureSet = PrefabLibrary.GetVersusImage(monsterKind, versusKind);
		return textureSet;
	}

	public static bool GetAlternative(ref MonsterKind monsterKind)
	{
		MonsterKind newMonster;
		if(persReplacement.TryGetValue(monsterKind, out newMonster)) {
			monsterKind = newMonster;
			return true;
		}
		return false;
	}

	static void SetRandomTexture(UITexture leftTexture, MonsterTextureAlternative texture)
	{
		// Random.Range with ints excludes the maximum, so this gives 0 or 1: an even chance.
		var takeOriginal = (Random.Range(0, 2) < 1);
		SetTexture(leftTexture, texture, takeOriginal);
	}

	public static void SetTextures(UITexture leftTexture, UITexture rightTexture, ref MonsterKind leftPers, ref MonsterKind rightPers, VersusImageKind versusKind)
	{
		// A mirror match tries to show the related kind on the right.
		if (leftPers == rightPers)
			GetAlternative(ref rightPers);
		var takeOriginal = (Random.Range(0, 2) < 1);
		var takeOriginalRight = takeOriginal;
		// Forces opposite variants when both sides are still the same character, so the two
		// portraits differ.
		if (IsSameChar(leftPers, rightPers))
			takeOriginalRight = !takeOriginalRight;
		else
			takeOriginalRight = (Random.Range(0, 2) < 1);

		// Each lookup can substitute a kind again, and the result is written back through ref.
		SetTexture(leftTexture, GetTextureSet(ref leftPers, versusKind), takeOriginal);
		SetTexture(rightTexture, GetTextureSet(ref rightPers, versusKind), takeOriginalRight);
	}
	/// <summary>
	/// Получить случайных герой
	/// </summary>
	public static MonsterKind GetRandomMonsterKind(VersusImageKind versusImageKind)
	{
		for (int i = 0; i < 100; i++)
		{
			// The returned kind may be an alternative that GetTextureSet put in place of the one
			// drawn.
			MonsterKind kind = (MonsterKind)UnityEngine.Random.Range(0, 314); // 314 - MonsterKinds qty.
			var textureSet = GetTextureSet(ref kind, versusImageKind);
			if (textureSet != null)
				return kind;
		}
		//монстра не нашли (это когда-нибудь будет?)
		return MonsterKind.None;
	}

	public static void SetSingleTexture(UITexture leftTexture, MonsterKind leftPers, GameObject leftCornerObject, VersusImageKind versusImageKind)
	{
		var takeOriginal = (Random.Range(0, 2) < 1);
		// leftPers is taken by value, so a substituted kind is not passed back; with no texture,
		// the corner decoration is hidden as well.
		if(!SetTexture(leftTexture, GetTextureSet(ref leftPers, versusImageKind), takeOriginal))
			NGUITools.SetActive(leftCornerObject, false);
	}
}
