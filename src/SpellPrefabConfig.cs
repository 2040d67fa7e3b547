/*
 * Scene component linking a spell kind to its icon, animation names and attack sound.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpellPrefabConfig : MonoBehaviour
{
	public List<string> AttackAnimations;
	public List<string> CastAnimations;
	public Texture2D Icon;
	public SpellKind SpellKind;
    public SoundPool attackSound;
}
