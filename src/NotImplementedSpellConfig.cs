/*
 * A SpellConfig subclass that adds nothing; its constructor is empty.
 */
using UnityEngine;

public class NotImplementedSpellConfig : SpellConfig {
	public NotImplementedSpellConfig() {
	}
}
