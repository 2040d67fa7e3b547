/*
 * Unity component whose public list fields are serialized by Unity and hold the unit, popup,
 * versus-image, rank, spell, building, damage-effect, dialog-face and music configurations.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabConfig : MonoBehaviour
{
	public List<UnitPrefabConfig> Monsters;
	public List<UnitPrefabConfig> Monsters3D;
	public List<UnitPrefabConfig> Monsters2D;
	
	public List<IngamePopup> Popups;		
	
	public List<MonsterTextureAlternative> VersusImages;
	public List<MonsterTextureAlternative> SmallVersusImages;
	public List<Texture2D> HumanRanks;
	public List<Texture2D> NatureRanks;	
	
	public List<SpellPrefabConfig> Spells;
	
	public List<BuildingPrefabConfig> Buildings;
	
	public List<DamageEffectPrefab> DamageEffects;
	
	public List<Texture2D> DialogFaces;
	
	public List<MusicConfig> MusicTracks;
}
