/*
 * Picks a random animation name from the list and passes it to the caller's play callback. If the
 * list is empty, nothing is played.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimationPool
{	
	public delegate void PlayAnimationDelegate(string animationName);
	
	public List<string> animations;
	
	public string GetRandomAnimation()
	{
		if (animations.Count > 0)
		{
			// Random.Range with int bounds excludes the maximum, so the index is always valid.
			return animations[UnityEngine.Random.Range(0, animations.Count)];
		}
		else
		{
			return null;
		}
	}
	
	public void Play(PlayAnimationDelegate play)
	{
		var anim = GetRandomAnimation();
		if (anim != null)
		{
			play(anim);
		}
	}
}
