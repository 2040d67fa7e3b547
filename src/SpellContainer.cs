using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spells of a unit (its caster) or of a player (unit builds, custom spells), with the queue
/// of spells waiting to be cast. Only one spell casts at a time: a cast closes AllowNextSpell and
/// the spell's cooldown opens it again; scripted scenes close it to keep a unit from casting.
/// </summary>
public class SpellContainer {
    public List<Spell> allSpells = new List<Spell>();

    internal bool AllowNextSpell = true;

    private Attackable caster;
    private readonly MobAnimator animator;
    private readonly PlayerClass player;
    private readonly List<Spell> queue = new List<Spell>();
    private readonly Dictionary<SpellCooldownGroup, float> groupCooldowns = new Dictionary<SpellCooldownGroup, float>();
    private int lastQueueFrame = -1;

    public SpellContainer(Attackable caster, MobAnimator animator, PlayerClass player) {
        this.caster = caster;
        this.animator = animator;
        this.player = player;
    }

    /// <summary>
    /// The unit's default attack.
    /// </summary>
    public Spell DefaultSpell {
        get {
            foreach (var spell in allSpells) {
                if (spell != null && spell.config != null && spell.config.DefaultAttack) {
                    return spell;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Adds the spell of the prefab at the given level, on its own object under the caster; setUp
    /// gives the spell what it needs beside its config before it starts.
    /// </summary>
    public void AddSpell(SpellLevelConfig config, SpellPrefabConfig prefab, System.Action<Spell> setUp = null) {
        if (prefab == null) {
            Debug.LogError("No spell prefab for " + config);
            return;
        }
        var instance = (SpellPrefabConfig)Object.Instantiate(prefab);
        instance.gameObject.SetActive(true);
        if (caster != null) {
            instance.transform.parent = caster.transform;
            instance.transform.localPosition = Vector3.zero;
        }
        var spell = instance.GetComponent<Spell>();
        if (spell == null) {
            Debug.LogError("Spell prefab " + prefab.SpellKind + " has no Spell");
            Object.Destroy(instance.gameObject);
            return;
        }
        spell.config = config;
        if (setUp != null) {
            setUp(spell);
        }
        allSpells.Add(spell);
        spell.ManualStart(this, player, caster, animator);
        var listener = Listener;
        if (listener != null) {
            listener.SpellAdded(spell);
        }
    }

    /// <summary>
    /// The HUD's buttons hold the local player's unit builds and its hero's spells.
    /// </summary>
    private ISpellContainerListener Listener {
        get {
            bool local = player != null && The.Players != null && player == The.Players.Local;
            return local && (caster == null || caster.monster != null && caster.monster.IsHero) ? GameUIPanel.GetSpellContainerListener() : null;
        }
    }

    public Spell Get(SpellKind spellKind) {
        foreach (var spell in allSpells) {
            if (spell != null && spell.spellKind == spellKind) {
                return spell;
            }
        }
        return null;
    }

    public bool IsCasting() {
        foreach (var spell in allSpells) {
            if (spell != null && spell.IsCasting()) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When the default attack may be cast again (Time.time).
    /// </summary>
    public float GetDelayTillNextAttack() {
        var defaultSpell = DefaultSpell;
        if (defaultSpell != null) {
            return defaultSpell.DelayTillNextAttack;
        }
        float result = float.PositiveInfinity;
        foreach (var spell in allSpells) {
            if (spell != null) {
                result = Mathf.Min(result, spell.DelayTillNextAttack);
            }
        }
        return float.IsPositiveInfinity(result) ? Time.time : result;
    }

    /// <summary>
    /// Whether the unit would go after this target with its default attack.
    /// </summary>
    public bool CanBeAggroed(Attackable target) {
        var defaultSpell = DefaultSpell;
        return target != null && defaultSpell != null && !defaultSpell.config.DisableAggro && defaultSpell.CanBeTargeted(target);
    }

    internal float GetGroupCooldown(SpellCooldownGroup group) {
        float until;
        return group != SpellCooldownGroup.None && groupCooldowns.TryGetValue(group, out until) ? until : 0;
    }

    internal void SetGroupCooldown(SpellCooldownGroup group, float until) {
        groupCooldowns[group] = Mathf.Max(GetGroupCooldown(group), until);
    }

    #region queue

    /// <summary>
    /// Puts the spell in the queue, if it agrees and is not there yet (unless it may be there
    /// several times); it is cast as soon as it can be.
    /// </summary>
    public bool Enqueue(Spell spell) {
        if (!spell.AllowDuplication && queue.Contains(spell)) {
            return false;
        }
        if (!spell.OnEnqueue(queue.Count)) {
            return false;
        }
        queue.Add(spell);
        return true;
    }

    public int GetQueueSize(Spell spell) {
        int count = 0;
        foreach (var queued in queue) {
            if (queued == spell) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Takes the spell out of the queue and stops it if it is being cast.
    /// </summary>
    public void Cancel(Spell spell) {
        RemoveFromQueue(spell);
        if (spell.IsCasting()) {
            spell.Cancel();
        }
    }

    internal void RemoveFromQueue(Spell spell, bool onlyFirst = false) {
        if (onlyFirst) {
            queue.Remove(spell);
        } else {
            queue.RemoveAll(s => s == spell);
        }
    }

    /// <summary>
    /// Takes the first spell out of the queue (null when it is empty), for the caller to cast.
    /// </summary>
    public Spell Dequeue() {
        queue.RemoveAll(s => s == null);
        if (queue.Count == 0) {
            return null;
        }
        Spell spell = queue[0];
        queue.RemoveAt(0);
        spell.OnAutoDequeue();
        return spell;
    }

    /// <summary>
    /// Casts the first queued spell once it can be cast (a spell that wants a target is aimed at
    /// its caster's best target, and dropped when there is none). The local hero's queue is left
    /// to the UI.
    /// </summary>
    internal void ProcessQueue() {
        // Every spell of the container asks; the queue is run once a frame.
        if (lastQueueFrame == Time.frameCount) {
            return;
        }
        lastQueueFrame = Time.frameCount;
        queue.RemoveAll(s => s == null);
        // The local player's hero has its queue taken by the UI (Dequeue).
        if (queue.Count == 0 || !AllowNextSpell || (caster != null && caster.IsCurrentPlayerHero())) {
            return;
        }
        Spell spell = queue[0];
        if (!spell.CanCast(true)) {
            return;
        }
        Attackable target = null;
        if (spell.WantsTarget && spell.RequiresTouchInput == TouchInputKind.None) {
            if (spell.caster != null && spell.caster.ai != null) {
                target = spell.caster.ai.SearchTarget(spell, false);
            }
            if (target == null) {
                queue.RemoveAt(0);
                return;
            }
        }
        queue.RemoveAt(0);
        spell.OnAutoDequeue();
        spell.Cast(target, true);
    }

    #endregion

    #region stopping and removing

    /// <summary>
    /// Before the unit walks: casts that allow it are stopped; false when a cast can neither go on
    /// while walking nor be stopped.
    /// </summary>
    public bool CancelSpellsOnWalk() {
        foreach (var spell in allSpells.ToArray()) {
            if (spell == null || !spell.IsCasting() || spell.config.CanWalkAndCast) {
                continue;
            }
            if (!spell.config.CanCancelCast) {
                return false;
            }
            spell.Cancel();
        }
        return true;
    }

    /// <summary>
    /// Stops every cast and empties the queue (the unit dies or is thrown).
    /// </summary>
    public void CancelSpellsForced() {
        queue.Clear();
        foreach (var spell in allSpells.ToArray()) {
            if (spell != null && spell.IsCasting()) {
                spell.Cancel();
            }
        }
        AllowNextSpell = true;
    }

    public void CancelSpellsOnRemove() {
        foreach (var spell in allSpells.ToArray()) {
            if (spell != null) {
                spell.CancelRemove();
            }
        }
        queue.Clear();
    }

    /// <summary>
    /// Removes the spells that only a living caster casts.
    /// </summary>
    public void RemoveMonsterSpells() {
        foreach (var spell in allSpells.ToArray()) {
            if (spell == null || spell.RequiresCaster) {
                Remove(spell);
            }
        }
    }

    public void SetCaster(Attackable newCaster) {
        caster = newCaster;
        foreach (var spell in allSpells) {
            if (spell != null) {
                spell.caster = newCaster;
            }
        }
    }

    public void RemoveAll() {
        foreach (var spell in allSpells.ToArray()) {
            if (spell != null) {
                spell.CancelRemove();
            }
            Remove(spell);
        }
        queue.Clear();
    }

    /// <summary>
    /// Destroys every spell object (a unit going back to the pool).
    /// </summary>
    public void DestroyAll() {
        foreach (var spell in allSpells) {
            if (spell != null) {
                Object.Destroy(spell.gameObject);
            }
        }
        allSpells.Clear();
        queue.Clear();
    }

    private void Remove(Spell spell) {
        allSpells.Remove(spell);
        if (spell != null) {
            queue.RemoveAll(s => s == spell);
            Object.Destroy(spell.gameObject);
            // Destroyed only at the frame's end, the spell tells its button nothing more.
            spell.listener = null;
            var listener = Listener;
            if (listener != null) {
                listener.SpellRemoved(spell);
            }
        }
    }

    #endregion
}
