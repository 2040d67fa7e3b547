/*
 * Unity component that stores per-prefab presentation data for a unit: its volume and monster
 * kinds, sound and animation pools, icon and face textures, and a damage zone offset.
 */
using UnityEngine;

public class UnitPrefabConfig : MonoBehaviour
{
    public VolumeKind VolumeKind;
    public MonsterKind MonsterKind;

    public SoundPool dieSound;
    public SoundPool HitSound;
    public SoundPool SpawnSounds;

    public AnimationPool DieAnimation;
    public AnimationPool CastAnimation;
    public AnimationPool FightAnimation;
    public AnimationPool RunAnimation;
    public AnimationPool SprintAnimation;
    public AnimationPool IdleAnimation;

    public Texture2D Icon;
    public Texture2D Icon16;
    public Texture2D Face;

    public float DamageZoneOffset = 0.7f;
}
