/*
 * Base class for creatures that controls whether, and how transparently, their renderers show to
 * the local player. A vision factor k in [0,1] is the minimum of fog-of-war vision, invisibility
 * regions, a timed forced-hide fade and a group-hide fade driven by a small state machine. A
 * forced-hide counter overrides k to 0. UpdateVision runs every Update and either toggles
 * renderers or, when transparency is allowed, fades renderers that have transparent shader pairs.
 * ManualAwake resets state, ManualStart collects renderers, and ApplyMaterial/RestoreMaterial
 * temporarily swap materials while keeping that bookkeeping consistent.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public abstract class LivingCreature : Script
{
	internal PlayerClass player;
	internal HealthBar healthBar;
	
	/// <summary>
	/// Nested counters: each HideForGroup or HideForced call adds one, and the creature counts as
	/// group-visible or unforced only at zero.
	/// </summary>
	int invisibilityGroup;
	int invisibilityForced;
	Timer invisibilityForcedTimer;

	internal GraphTraveler graphTraveler;
	
	internal Animator animator;

	List<Renderer> otherRenderers;

	/// <summary>
	/// Renderers that can fade, mapped to the default shader used when fully visible.
	/// </summary>
	private Dictionary<Renderer, Shader> transparentRenderers = new Dictionary<Renderer, Shader>();
	List<Renderer> allRenderers = new List<Renderer>();
	/// <summary>
	/// Renderers overridden by ApplyMaterial, mapped to their original material and whether they
	/// were in transparentRenderers.
	/// </summary>
	Dictionary<Renderer, KeyValuePair<Material, bool>> originalMaterials
        = new Dictionary<Renderer, KeyValuePair<Material, bool>>();

	bool isVisibleCached;
	/// <summary>
	/// Last applied vision factor. A value of -1 means none yet, and since any real k lies in
	/// [0,1], the next UpdateVision cannot skip.
	/// </summary>
	float kCached;

	enum GroupVisionState
	{
		Default,
		Visible,
		Hidden,
		ToVisible,
		ToHidden,
	};

	GroupVisionState groupVisionState;
	Timer groupVisionTimer;

	/// <summary>
	/// Passed to Timer as a duration, so each group fade takes 0.2.
	/// </summary>
	const float GroupShowSpeed = 1 / 5.0f;
	const float GroupHideSpeed = 1 / 5.0f;
	bool onceAwakeCalled = false;

	public abstract bool IsNetworkOwner
	{
		get;
		set;
	}

	public bool IsOwner
	{
		get
		{
			// Outside a network game, every creature counts as owner.
			return NetworkLogic.IsNetworkGame() == false || IsNetworkOwner == true;
		}
	}

	public abstract bool IsAlive();
	public abstract bool HasCategory(UnitCategory unitCategory);
	
	List<Renderer> toRemove = new List<Renderer>();

	internal Vector3 Position
	{
		get
		{
			// With an enabled traveler, its world position wins; with a disabled one, the
			// traveler's offset is taken off the transform position.
			return graphTraveler != null && graphTraveler.enabled ? graphTraveler.WorldPosition 
				: graphTraveler != null ? transform.position - graphTraveler.offset : transform.position;
		}
	}

	public void OnceAwake()
	{
		animator = GetComponent<Animator>();

		// The mobile lookup runs first, so the platform lookup below sees shaders already swapped
		// for mobile.
		if (UI.UseMobileShader)
		{
			foreach (var r in GetComponentsInChildren<Renderer>(true))
			{
				Shader shader;
				if (r.sharedMaterial != null && The.ui.MobileMonsterShaders.TryGetValue(r.sharedMaterial.shader, out shader))
				{
					// Writes to the shared material, so every object using that material asset
					// gets the new shader.
					r.sharedMaterial.shader = shader;
				}
			}
		}
		foreach (var r in GetComponentsInChildren<Renderer>(true))
		{
			Shader shader;
			if (r.sharedMaterial != null && The.ui.PlatformMonsterShaders.TryGetValue(r.sharedMaterial.shader, out shader))
			{
				r.sharedMaterial.shader = shader;
			}
		}
	}

	public void ManualAwake()
	{
		// Shader swapping happens on the first call only; all other state is reset on every call.
		if (!onceAwakeCalled)
		{
			onceAwakeCalled = true;
			OnceAwake();
		}

        player = null;
        healthBar = null;
        invisibilityGroup = 0;
        invisibilityForced = 0;
        invisibilityForcedTimer = null;
        graphTraveler = null;
        transparentRenderers = new Dictionary<Renderer, Shader>();
        otherRenderers = new List<Renderer>();
        allRenderers = new List<Renderer>();
        originalMaterials = new Dictionary<Renderer, KeyValuePair<Material, bool>>();
        isVisibleCached = false;
        kCached = -1;
	}

	public void ManualStart()
	{
		if (animator != null)
		{
			animator.enabled = true;
		}
		UpdateRenderers();
	}

	public void HideForGroup()
	{
		// Takes effect on the next Update, where the state machine starts a fade-out.
		invisibilityGroup += 1;
	}

	public void HideForced()
	{
		invisibilityForced += 1;
		if (healthBar != null)
		{
			healthBar.SetVisible(false);
		}
		// GetVisionK returns 0 while this counter is above zero.
		UpdateVision();
	}

	public void HideForced(float duration)
	{
		// The visibility factor becomes 1 minus the timer's completion, so the creature fades out
		// over the duration; a new call replaces any earlier timer.
		invisibilityForcedTimer = new Timer(duration);
		if (healthBar != null)
		{
			healthBar.SetVisible(false);
		}
		UpdateVision();
	}

	public void ShowForGroup(bool immediate)
	{
		invisibilityGroup -= 1;
		// Once the counter is back at zero, the state jumps straight to Visible, so no fade-in is
		// played.
		if (GroupVisible)
		{
			groupVisionTimer = new Timer(0);
			groupVisionState = GroupVisionState.Visible;
			UpdateVision();
		}
	}

	/// <summary>
	/// Resets both counters without calling UpdateVision; the forced-hide timer is left in place.
	/// </summary>
	public void ClearVisibility()
	{
		invisibilityGroup = 0;
		invisibilityForced = 0;
	}

	public bool IsVisible()
	{
		return isVisibleCached;
	}

	public bool IsVisibleIgnoreGroup()
	{
		// Only fog-of-war vision, invisibility regions and the forced counter count here; group
		// hiding and the forced timer are ignored.
		return GetVisionKIgnoreGroup() > 0.0001f;
	}

	public bool IsVisibleInStack()
	{
		return invisibilityGroup == 0 && invisibilityForced == 0;
	}

	protected void Update()
	{
		UpdateVision();
	}

	float GetGroupVisionK()
	{
		switch (groupVisionState)
		{
			case GroupVisionState.Default:
				return 1.0f;
			case GroupVisionState.Visible:
				return 1.0f;
			case GroupVisionState.Hidden:
				return 0.0f;
			case GroupVisionState.ToVisible:
				return groupVisionTimer.GetCompletePercent();
			case GroupVisionState.ToHidden:
				return 1.0f - groupVisionTimer.GetCompletePercent();
			default:
				throw new System.Exception("Unknown groupVisionState value " + groupVisionState);
		}
	}

	float GetVisionK()
	{
		if (invisibilityForced > 0)
		{
			return 0;
		}
		else
		{
			float visionRange = The.Players.Local.Vision.GetVisionK(transform.position);
			float groupK = GetGroupVisionK();
			float t = The.gameLogic.invisibilityRegions.GetVisibleK(transform.position);
			float invisibilityForcedPercent = invisibilityForcedTimer == null ? 1 : 1 - invisibilityForcedTimer.GetCompletePercent();
			// Example: vision 0.6, group 1, region 0.3 and timer 1 give 0.3. Without transparency
			// that snaps to 1, so partial values survive only when fading is allowed.
			float tFinal = Mathf.Min(visionRange, groupK, t, invisibilityForcedPercent);
			if (UI.AllowTransaparency)
			{
				return tFinal;
			}
			else
			{
				return tFinal > 0.0001f ? 1 : 0;
			}
		}
	}


	float GetVisionKIgnoreGroup()
	{
		if (invisibilityForced > 0)
		{
			return 0;
		}
		else
		{
			float visionRange1 = The.Players.Local.Vision.GetVisionK(transform.position);
			float t = The.gameLogic.invisibilityRegions.GetVisibleK(transform.position);
			return Mathf.Min(visionRange1, t);
		}
	}

	public void UpdateRenderers()
	{
		transparentRenderers.Clear();
		otherRenderers.Clear();
		allRenderers.Clear();
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			AddRendererRaw(r);
		}
	}

	/// <summary>
	/// Returns true when the renderer joined transparentRenderers. Renderers without a material are
	/// logged and stay only in allRenderers. Dictionary.Add throws on a renderer already present,
	/// so callers either clear the lists or check allRenderers first.
	/// </summary>
	bool AddRendererRaw(Renderer r)
	{
		allRenderers.Add(r);
		
		if (r.sharedMaterial == null)
		{
			Debug.LogError("No material in " + r);
			return false;
		}
		Shader shader;
		// A shader that has a transparent counterpart is itself the default shader.
		if (The.ui.TransparentMonsterShaders.ContainsKey(r.sharedMaterial.shader))
		{
			transparentRenderers.Add(r, r.sharedMaterial.shader);
			return true;
		}

		// A shader that is already the transparent variant maps back to its default.
		if (The.ui.TransparentMonsterShadersInversed.TryGetValue(r.sharedMaterial.shader, out shader))
		{
			transparentRenderers.Add(r, shader);
			return true;
		}

		otherRenderers.Add(r);
		return false;
	}

	internal void ApplyMaterial(Material material, string[] exceptTag)
	{
		foreach (Renderer r in allRenderers)
		{
			// Particle renderers, renderers already overridden and those tagged in exceptTag keep
			// their material.
			if (r == null || r is ParticleSystemRenderer || r is ParticleRenderer || originalMaterials.ContainsKey(r))
			{
				continue;
			}

			bool exclude = false;
			foreach (string tag in exceptTag)
			{
				if (tag == r.tag)
				{
					exclude = true;
					break;
				}
			}
			
			if (exclude)
			{
				continue;
			}

			bool isTransparent;

			// A transparent renderer is moved to otherRenderers, so while overridden it is only
			// toggled and never given a transparent shader.
			if (transparentRenderers.ContainsKey(r))
			{
				transparentRenderers.Remove(r);
				otherRenderers.Add(r);
				isTransparent = true;
			}
			else
			{
				isTransparent = false;
			}
            originalMaterials[r] = new KeyValuePair<Material, bool>(r.sharedMaterial, isTransparent);
			r.sharedMaterial = material;
		}
	}

	internal void RestoreMaterial(Material material)
	{
		foreach (var pair in originalMaterials)
		{
			Renderer r = pair.Key;
			// Only renderers still showing this exact material are restored, so an override
			// replaced by something else stays recorded.
			if (r != null && r.sharedMaterial == material)
			{
				r.sharedMaterial = pair.Value.Key;
				if (pair.Value.Value)
				{
					transparentRenderers.Add(r, pair.Value.Key.shader);
					otherRenderers.Remove(r);
					kCached = -1;
				}
				toRemove.Add(r);
			}
		}
		// Entries are removed after the loop because a Dictionary cannot be modified while it is
		// enumerated.
		foreach(Renderer r in toRemove)
		{
			originalMaterials.Remove(r);
		}
		toRemove.Clear();
		// Forced, so renderers moved back to transparentRenderers get their shader and alpha at
		// once.
		UpdateVision(true);
	}

	//hack to restore default renreders
	public void FixRenreders()
	{
		// Runs only after UpdateRenderer has created per-renderer material copies, which may still
		// hold a partial alpha.
		if (!UI.AllowTransaparency && materialInstance)
		{
			foreach (var r in allRenderers)
			{
				if (r != null && r.sharedMaterial != null && r.sharedMaterial.HasProperty("_Color"))
				{
					var color = r.sharedMaterial.color;
					color.a = 1;
					r.sharedMaterial.color = color;
				}
			}
		}
	}

	bool materialInstance = false;

	/// <summary>
	/// Passing forced skips the early exit taken when k has changed by less than 0.0001.
	/// </summary>
	void UpdateVision(bool forced = false)
	{
		UpdateVisionStateMachine();
		float k = GetVisionK();
		if (!forced && Math.Abs(kCached - k) < 0.0001f)
		{
			return;
		}
		kCached = k;
		// IsVisible reads this, so it reflects the last call rather than the current frame.
		isVisibleCached = k > 0.0001f;
		if (!UI.AllowTransaparency)
		{
			foreach (Renderer r in allRenderers)
			{
				if (r != null)
				{
					r.enabled = k > 0.0001f;
				}
				else
				{
					// Destroyed renderers compare equal to null in Unity. They are gathered and
					// purged from all three collections after the loops, since those collections
					// cannot change during enumeration.
					toRemove.Add(r);
				}
			}
		}
		else
		{
			foreach (KeyValuePair<Renderer, Shader> pair in transparentRenderers)
			{
				UpdateRenderer(pair.Key, pair.Value, k);
			}
			foreach (Renderer r in otherRenderers)
			{
				if (r != null)
				{
					r.enabled = k > 0.0001f;
				}
				else
				{
					toRemove.Add(r);
				}
			}
		}
		if(toRemove.Count > 0)
		{
			foreach(Renderer r in toRemove)
			{
				allRenderers.Remove(r);
				otherRenderers.Remove(r);
				transparentRenderers.Remove(r);
			}
			toRemove.Clear();
		}
	}
	
	void UpdateVisionStateMachine()
	{
		switch (groupVisionState)
		{
			// The first evaluation jumps straight to Visible or Hidden without a fade.
			case GroupVisionState.Default:
				if (GroupVisible)
				{
					groupVisionState = GroupVisionState.Visible;
				}
				else
				{
					groupVisionState = GroupVisionState.Hidden;
				}
				break;
			
			case GroupVisionState.Visible:
				if (!GroupVisible)
				{
					groupVisionTimer = new Timer(GroupHideSpeed);
					groupVisionState = GroupVisionState.ToHidden;
				}
				break;

			case GroupVisionState.Hidden:
				if (GroupVisible)
				{
					groupVisionTimer = new Timer(GroupShowSpeed);
					groupVisionState = GroupVisionState.ToVisible;
				}
				break;

			case GroupVisionState.ToHidden:
				if (groupVisionTimer.IsEnded())
				{
					groupVisionState = GroupVisionState.Hidden;
				}
				// Both checks run in one call, so a reversal in the same frame overrides the end
				// of the fade.
				if (GroupVisible)
				{
					// Seeds the new timer with 1 minus the old completion, mirroring the opposite
					// fade's progress; for example, 30% into hiding gives 0.7.
					groupVisionTimer = new Timer(GroupShowSpeed, 1 - groupVisionTimer.GetCompletePercent());
					groupVisionState = GroupVisionState.ToVisible;
				}
				break;

			case GroupVisionState.ToVisible:
				if (groupVisionTimer.IsEnded())
				{
					groupVisionState = GroupVisionState.Visible;
				}
				if (!GroupVisible)
				{
					groupVisionTimer = new Timer(GroupHideSpeed, 1 - groupVisionTimer.GetCompletePercent());
					groupVisionState = GroupVisionState.ToHidden;
				}
				break;
		}
	}

	bool GroupVisible
	{
		get
		{
			return invisibilityGroup == 0;
		}
	}

	/// <summary>
	/// Handles three bands of k. Below 0.0001 the renderer is off. From there up to 0.9999 it is
	/// drawn with a transparent shader and alpha k. At 0.9999 or above it returns to its default
	/// shader.
	/// </summary>
	void UpdateRenderer(Renderer r, Shader defaultShader, float k)
	{
		if (r == null)
		{
			return;
		}
		if (k < 0.0001f)
		{
			if (r.enabled)
			{
				r.enabled = false;
			}
		}
		else if (k < 0.9999f)
		{
			if (!r.enabled)
			{
				r.enabled = true;
			}
			Shader transparentShader;
			// Reading r.material gives this renderer its own material copy, so the shader and
			// alpha changes affect only this creature; materialInstance records that copies exist.
			if (The.ui.TransparentMonsterShaders.TryGetValue(r.material.shader, out transparentShader))
			{
				r.material.shader = transparentShader;
			}
			if (r.material.shader != defaultShader)
			{
				var color = r.material.color;
				if (color.a != k)
				{
					color.a = k;
					r.material.color = color;
				}
			}
			materialInstance = true;
		}
		else
		{
			if (!r.enabled)
			{
				r.enabled = true;
			}
			// After r.material has been read, sharedMaterial refers to that copy, so the default
			// shader is restored on it.
			if (r.sharedMaterial.shader != defaultShader)
			{
				r.sharedMaterial.shader = defaultShader;
			}
			// Alpha is reset to 1 only when the default shader appears as a transparent variant,
			// and only if material copies were made.
			if (The.ui.TransparentMonsterShadersInversed.ContainsKey(defaultShader))
			{
				if (materialInstance)
				{
					var color = r.material.color;
					if (color.a != 1)
					{
						color.a = 1;
						r.material.color = color;
					}
				}
			}
		}
	}

	public void AddRenderer(Transform added)
	{
		// Uses the last applied factor so new renderers match the creature's current state. Before
		// the first UpdateVision, kCached is -1, so new renderers start disabled.
		float k = kCached;
		foreach (Renderer r in added.GetComponentsInChildren<Renderer>(true))
		{
			if (allRenderers.Contains(r))
			{
				continue;
			}
			bool transparent = AddRendererRaw(r);
			if (UI.AllowTransaparency == false)
			{
				r.enabled = k > 0.0001f;
			}
			else if (transparent)
			{
				UpdateRenderer(r, transparentRenderers[r], k);
			}
			else
			{
				r.enabled = k > 0.0001f;
			}
		}
	}
}
