using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Per prefab configuration so it's not full of XML.
/// </summary>
public class BuildingPrefabConfig : MonoBehaviour
{
    public BuildingKind BuildingKind;

    public Texture Icon;
    public Texture Icon16;

    public SoundPool HitSound;

    public Transform Explosion;
}
