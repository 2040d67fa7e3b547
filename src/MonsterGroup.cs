/*
 * Groups nearby friendly monsters so that each group shows one representative per monster kind and
 * lays out their health bars together. A MonsterGroup maps each monster kind to a MonsterStack, a
 * list in which only the Visible member is shown and the rest are hidden. AttachNearest pulls in
 * nearby compatible monsters or merges this group into a larger neighbouring group, and Update
 * drops members that died or drifted apart, then deletes empty stacks. ReOrder recomputes
 * health-bar offsets across all stacks after membership changes. Stacks can be split off into
 * their own inactive group, punched, and hit with combined damage text.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterStack : List<Monster>
{
	/// <summary>
	/// The first monster added to an empty stack; each later one is hidden behind it.
	/// </summary>
	public Monster Visible {get;private set;}
	/// <summary>
	/// Reused buffer so Update never removes from the list while enumerating it.
	/// </summary>
	List<Monster> toRemove = new List<Monster>();
	
	public void AddMonster(Monster monster, MonsterGroup group)
	{
		if (Count == 0) 
		{
			Visible = monster;
		}
		else
		{
			monster.attackable.HideForGroup();
		}
		
		monster.SetGroup(group, this);
		base.Add(monster);
	}

	/// <summary>
	/// With autoClean false the monster stays in the list and Visible is not reassigned, leaving
	/// cleanup to the caller, as Merge does. A removed non-visible member is shown again; removing
	/// the visible one promotes the first other member and shows it.
	/// </summary>
	public void RemoveMonster(Monster monster, bool autoClean = true, bool immediate = false)
	{
		monster.Group = null;
		if (monster == Visible)
		{
			if (autoClean)
			{
				Monster visible = null;
				foreach(var m in this)
				{
					if (m != Visible) 
					{
						visible = m;
						break;
					}
				}
				
				Visible = visible;
				if (Visible != null) Visible.attackable.ShowForGroup(immediate);
			}
		}
		else 
		{
			monster.attackable.ShowForGroup(immediate);
		}

		if (monster.IsAlive() && monster.healthBar != null) 
		{
			monster.healthBar.ClearOffset();
		}

		if (autoClean) base.Remove(monster);
	}
	
	/// <summary>
	/// Drops members that are dead or no longer attachable to the reference monster, and reports
	/// whether any were dropped so the group knows to reorder.
	/// </summary>
	public bool Update(Monster any)
	{
		toRemove.Clear();
		foreach(var m in this)
		{
			if (!m.IsAlive() || !MonsterGroup.CanAttach(m, any)) toRemove.Add(m);
		}
		
		foreach(var m in toRemove)
		{
			RemoveMonster(m);	
		}
		
		return toRemove.Count > 0;
	}
	
	public bool IsEmpty()
	{
		return Count == 0;
	}

	/// <summary>
	/// Each health bar takes the running offset and returns the next, so offsets continue from
	/// stack to stack across the whole group.
	/// </summary>
	public float Order(float offset, int total)
	{
		foreach(var m in this)
		{
			offset = m.healthBar.SetOffset(Visible.transform, offset, total);
		}
		
		return offset;
	}
	
	/// <summary>
	/// When the group holds other kinds, this stack moves into a new group registered with the
	/// player, and each member's Group is repointed. So the IsActive change below hits the new
	/// group; with a single kind, the whole old group is deactivated.
	/// </summary>
	public void Deactivate()
	{
		var oldGroup = Visible.Group;
		
		//if there is any monsters except of this stack
		if (oldGroup.Count > 1)
		{
			Visible.Group.Remove(MonsterKind);
			var deactivatedGroup = new MonsterGroup();
			deactivatedGroup.Add(MonsterKind, this);
			Visible.attackable.player.Groups.Add(deactivatedGroup);
			
			foreach(var m in this)
			{			
				m.Group = deactivatedGroup;
			}
		}
		
		Visible.Group.IsActive = false;
		foreach(var m in this)
		{
			m.Deactivate();
		}
	}
	
	public void ActivateStackAndUnlockDeath(bool attachToGraph)
	{
		Visible.Group.IsActive = true;
		foreach(var m in this)
		{
			m.UnlockDeath();
			if (attachToGraph) m.Activate();
		}
	}
	
	public MonsterKind MonsterKind
	{
		get { return Visible.MonsterKind; }
	}

	/// <summary>
	/// An empty stack yields infinities, so it never narrows the group-level minimum or maximum.
	/// </summary>
	public float xMin { get { return Count == 0 ? float.PositiveInfinity : MinOf(a=>a.transform.position.x); }}
	public float yMin { get { return Count == 0 ? float.PositiveInfinity : MinOf(a=>a.transform.position.y); }}
	public float zMin { get { return Count == 0 ? float.PositiveInfinity : MinOf(a=>a.transform.position.z); }}
	public float xMax { get { return Count == 0 ? float.NegativeInfinity : MaxOf(a=>a.transform.position.x); }}
	public float yMax { get { return Count == 0 ? float.NegativeInfinity : MaxOf(a=>a.transform.position.y); }}
	public float zMax { get { return Count == 0 ? float.NegativeInfinity : MaxOf(a=>a.transform.position.z); }}
	
    public delegate float ReturnFloatValue(Monster m);
    protected float MinOf(ReturnFloatValue action)
    {
        float minVal = float.PositiveInfinity;

        foreach (Monster m in this)
        {
            //the next section is your replacement of the 'min' function
            float val = action(m);
            if (minVal > val)
                minVal = val;
        }

        return minVal;
    }

    protected float MaxOf(ReturnFloatValue action)
    {
        float maxVal = float.NegativeInfinity;

        foreach (Monster m in this)
        {
            //the next section is your replacement of the 'max' function
            float val = action(m);
            if (maxVal < val) maxVal = val;
        }

        return maxVal;
    }
	
	/// <summary>
	/// Floating damage number reused to accumulate hits until it expires.
	/// </summary>
	private AccumulatedNumber spawnDamageText;
	
	internal void PunchStack(Quaternion casterRotation, Vector3 effectPosition, SpellLevelConfig spellLevelConfig, float power)
	{
		Vector3 punch = Visible.GetPunchVelocity(casterRotation, effectPosition, spellLevelConfig, power);
		// Punches shorter than 0.01 (squared length under 0.0001) leave the stack untouched and
		// active.
		if (punch.sqrMagnitude < 0.0001f) return;

		Deactivate();
		foreach(var m in this)
		{
			m.Punch(punch);
		}
	}

	public void ApplyHit()
	{
		float totalDamage = 0f;
		foreach (var m in this)
		{
			totalDamage += m.attackable.ApplyHit();
		}

		// Total damage of 0.5 or less shows no number.
		if (totalDamage > 0.5f)
		{
			SpawnDamageText(totalDamage);
		}
	}

	private void SpawnDamageText(float totalDamage)
	{
		Vector3 tempPosition = Visible.transform.position + Visible.config.UnitLevelConfig.HealthBarOffset;
		// If spawning returns null, nothing is shown and this damage is not counted.
		if (spawnDamageText == null || spawnDamageText.IsExpired())
		{
			TextAnimation ta = GuiBase.SpawnDamageText(tempPosition);
			if (ta != null)
			{
				spawnDamageText = ta.GetComponent<AccumulatedNumber>();
				spawnDamageText.Add(totalDamage);
			}
		}
		else
		{
			spawnDamageText.Add(totalDamage);
			spawnDamageText.UpdatePosition(tempPosition);
		}
	}
}

public class MonsterGroup : Dictionary<MonsterKind, MonsterStack>
{
	/// <summary>
	/// Half-widths of the grouping box per axis; X is also the graph search radius, and Y is also
	/// the velocity-difference limit in CanAttach.
	/// </summary>
	public const float MaxGroupRadiusX = 0.5f;
	public const float MaxGroupRadiusY = 0.1f;
	public const float MaxGroupRadiusZ = 3f;

	/// <summary>
	/// Buffer for keys of empty stacks, deleted after enumeration ends.
	/// </summary>
	List<MonsterKind> toDelete = new List<MonsterKind>();

	/// <summary>
	/// Inactive groups skip both Update and AttachNearest.
	/// </summary>
	public bool IsActive = true;
	
	public void Add(Monster monster)
	{
		if (!ContainsKey(monster.MonsterKind)) Add(monster.MonsterKind, new MonsterStack());
		this[monster.MonsterKind].AddMonster(monster, this);
		
		ReOrder();
	}

	private void ReOrder()
	{
		// Total member count is passed so each health bar can place itself relative to the whole
		// group.
		int total = GetMonsterCount();
		float h = 0f;
		foreach(var m in this.Values)
		{
			h = m.Order(h, total);
		}
	}

	private int GetMonsterCount()
	{
		int count = 0;
		foreach(var m in this.Values)
		{
			count += m.Count;
		}
		
		return count;
	}
	
	/// <summary>
	/// With autoClean false the stack is neither deleted nor reordered, so the caller must do that.
	/// </summary>
	public void Remove(Monster monster, bool autoClean = true, bool immediate = false)
	{		
		this[monster.MonsterKind].RemoveMonster(monster, autoClean, immediate);
		
		if (autoClean) 
		{
			if (this[monster.MonsterKind].IsEmpty())
				Remove(monster.MonsterKind);
			
			ReOrder();
		}
	}
	
	public void Update()
	{
		if (Count == 0 || !IsActive) return;
		
		var any = GetAnyMonster();
		// A missing reference monster is only logged; the stacks are still updated with null.
		if (any == null) 
		{
			Debug.LogError("any is null!");
		}
		
		var reorder = false;
		foreach(var p in this)
		{
			reorder |= p.Value.Update(any);
			if (p.Value.IsEmpty()) toDelete.Add(p.Key);
		}

		foreach(var d in toDelete)
		{
			base.Remove(d);
		}
		
		toDelete.Clear();
		if (reorder)
		{
		  	ReOrder();
		}
	}

	public bool IsEmpty()
	{
		return Count == 0;
	}
	
	/// <summary>
	/// Requires a non-empty group: GetAnyMonster returns null when every stack is empty.
	/// </summary>
	public Vector3 GetGraphPosition()
	{
		return GetAnyMonster().graphTraveler.WorldPosition;
	}
	
	public Transform GetPosition()
	{
		return GetAnyMonster().transform;
	}
		
	private static bool IsGroupDistance(Transform a, Transform b)
	{
		var ap = a.position;
		var bp = b.position;
		
		// Strict comparisons, so a difference of exactly 0.5 on x already falls outside the box.
		return 
			Mathf.Abs(ap.x - bp.x) < MaxGroupRadiusX
			&& Mathf.Abs(ap.y - bp.y) < MaxGroupRadiusY
			&& Mathf.Abs(ap.z - bp.z) < MaxGroupRadiusZ;
	}
		
	public void AttachNearest(PlayerClass player)
	{	
		if (!IsActive) return;
		
		var monster = GetAnyMonster();
		if (monster == null) return;
		
		// Candidates come from a graph search around the reference monster; ungrouped ones join
		// this group, and grouped ones trigger a merge of this group into theirs.
		foreach(var p in player.GetMonstersOnGraphWithin(monster.graphTraveler.graphPosition, MaxGroupRadiusX, player))
		{
			var canAttachTo = CanAttach(monster, p);
			if (!canAttachTo) continue;
			if (!p.IsActive()) continue;

			if (p.Group == null)
			{
				if (CanAttach(monster, p)) Add(p);		
			}
			else if (p.Group != this)
			{
				if (CanMerge(this, p.Group)) Merge(this, p.Group);
			}
		}
	}

	

	bool CanMerge(MonsterGroup a, MonsterGroup b)
	{
		// Only a group no larger than the target merges into it, so the smaller group is absorbed.
		if (a.IsEmpty() || b.IsEmpty()) return false;
		
		if (a.GetMonsterCount() > b.GetMonsterCount()) return false;
		
		var any = ((Component)GetAnyMonster()).transform.position;
		
		// The reference monster must lie within the radii of both extremes of b's bounds on every
		// axis: with any.x 1.0 and b spanning x 0.7 to 1.3, both differences are 0.3 and pass;
		// b.xMax of 1.6 fails.
		return 
			Mathf.Abs(any.x - b.xMin) < MaxGroupRadiusX
			&& Mathf.Abs(any.x - b.xMax) < MaxGroupRadiusX
			&& Mathf.Abs(any.y - b.yMin) < MaxGroupRadiusY
			&& Mathf.Abs(any.y - b.yMax) < MaxGroupRadiusY
			&& Mathf.Abs(any.z - b.zMin) < MaxGroupRadiusZ
			&& Mathf.Abs(any.z - b.zMax) < MaxGroupRadiusZ;
	}
	
	protected float xMin { get { return Count == 0 ? float.PositiveInfinity : MinOf(x=>x.xMin); }}
	protected float yMin { get { return Count == 0 ? float.PositiveInfinity : MinOf(x=>x.yMin); }}
	protected float zMin { get { return Count == 0 ? float.PositiveInfinity : MinOf(x=>x.zMin); }}
	protected float xMax { get { return Count == 0 ? float.NegativeInfinity : MaxOf(x=>x.xMax); }}
	protected float yMax { get { return Count == 0 ? float.NegativeInfinity : MaxOf(x=>x.yMax); }}
	protected float zMax { get { return Count == 0 ? float.NegativeInfinity : MaxOf(x=>x.zMax); }}
	
    public delegate float ReturnFloatValue(MonsterStack stack);
    protected float MinOf(ReturnFloatValue action)
    {
        float minVal = float.PositiveInfinity;

        foreach (var m in this)
        {
            //the next section is your replacement of the 'min' function
            float val = action(m.Value);
            if (minVal > val)
                minVal = val;
        }

        return minVal;
    }

    protected float MaxOf(ReturnFloatValue action)
    {
        float maxVal = float.NegativeInfinity;

        foreach (var m in this)
        {
            //the next section is your replacement of the 'max' function
            float val = action(m.Value);
            if (maxVal < val)
                maxVal = val;
        }

        return maxVal;
    }
	
	/// <summary>
	/// Returns the Visible member of the first non-empty stack in enumeration order, or null.
	/// </summary>
	public Monster GetAnyMonster()
	{
		MonsterStack stack = null;
        foreach (var item in this.Values)
        {
            if (!item.IsEmpty())
            {
                stack = item;
                break;
            }
        }

		return (stack != null) ? stack.Visible : null;
	}
	
		/// <summary>
		/// For kinds b already has, monsters are moved one by one, and RemoveMonster with autoClean
		/// false keeps a's list intact during the loop. For other kinds, the whole stack object is
		/// handed to b and each member's Group is repointed. A is emptied afterwards.
		/// </summary>
		void Merge(MonsterGroup a, MonsterGroup b)
		{
		foreach(var kv in a)
		{
			if (b.ContainsKey(kv.Key))
			{
				foreach(var m in kv.Value)
				{
					a[kv.Key].RemoveMonster(m, false);
					b.Add(m);
				}
			}
			else
			{
				b.Add(kv.Key, a[kv.Key]);
				foreach(var m in a[kv.Key]) m.Group = b;
			}
		}
		a.Clear();
		b.ReOrder();
	}
	
	/// <summary>
	/// Walks stacks in dictionary order and yields each member lazily.
	/// </summary>
	public IEnumerator<Monster> GetMonsters()
	{
		foreach(var stack in this.Values)
		{
			foreach(var m in stack)
			{
				yield return m;
			}
		}
	}
	
	public static bool CanAttach(Monster a, Monster b)
	{
	    // Requires friendly owners, velocities differing by less than 0.1, positions inside the
	    // grouping box, and both monsters alive.
	    return	
			a.attackable.player.IsFriend(b.attackable.player) &&
			Vector3.Distance(a.graphTraveler.GetVelocity(), b.graphTraveler.GetVelocity()) < MaxGroupRadiusY &&
			IsGroupDistance(a.transform, b.transform) && a.IsAlive() && b.IsAlive();
	}
	
	public int GetCount()
	{
		var retVal = 0;
		foreach(var m in this.Values)
		{
			retVal += m.Count;
		}

		return retVal;
	}
}
