/*
 * Holds a monster kind's main and optional alternative texture, falling back to main when no
 * alternative is set.
 */
using System;
using UnityEngine;

[Serializable]
public class MonsterTextureAlternative
	{
		public MonsterKind monsterKind;
		public Texture2D main;
		public Texture2D alternative;
		
		internal Texture GetCharTexture(bool takeOriginal) {
			if (takeOriginal || alternative == null) {
				return main;
			} else {
				return alternative;
			}
		
		}	
	}
