/*
 * Controls one graph-walking unit: its setup, its per-frame state, its death and removal, and the
 * knockback, drop, fly and stack-spin motions that spells put on it. ConfigureComponents builds an
 * instance: ManualAwake clears per-instance fields, DetectComponents finds sibling components,
 * then the attackable, graph traveler, animator and health bar are started. Update keeps state in
 * step with the graph traveler and calls Die once the attackable is almost dead. Die hands off to
 * the Delete coroutine, which waits on the shared locked counter that the motion coroutines raise
 * while the body is airborne. Methods marked [RPC] repeat the same actions on the other peers of a
 * network game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class Monster : Script
{
    /// <summary>
    /// Speed in units per second at which a corpse sinks in Update's Death branch; over five
    /// seconds of sinking it drops 1 unit.
    /// </summary>
    private const float DrownSpeed = 0.2f;

    /// <summary>
    /// Backing field for State. Assign through State so the animator's Death flag stays in step;
    /// only ManualAwake writes it directly.
    /// </summary>
    internal MonsterState      state;
    internal MobAnimator       animator;
    /// <summary>
    /// First Animator among the children, looked up again by every ManualAwake; ManualStart enables
    /// it and FinishReset disables it.
    /// </summary>
    internal Animator          realAnimator;

    internal GraphTraveler     graphTraveler;
    internal MonsterLevelConfig config;
    internal UnitPrefabConfig  InternalPrefabConfig;
    internal Attackable        attackable;
    internal MonsterShadow     shadow;
    /// <summary>
    /// DeathSpellContainer is created anew by each ConfigureComponents, and every spell in it is
    /// cast when the unit dies. StartMove, SetSimpleAi and the Casting branch of Update use
    /// SpellContainer without a null check, so it must be set before those run.
    /// </summary>
    internal SpellContainer    SpellContainer, DeathSpellContainer;
    internal AbstractAI        ai;
    internal HealthBar         healthBar;
    /// <summary>
    /// Set together with Stack by SetGroup. Die reads the group to decide whether the corpse stays
    /// visible.
    /// </summary>
    internal MonsterGroup      Group;
    internal MonsterStack      Stack;

    public MonsterKind MonsterKind
    {
        get
        {
            // Reads the prefab config, so it is valid only after ConfigureComponents; ManualAwake
            // sets InternalPrefabConfig to null.
            return InternalPrefabConfig.MonsterKind;
        }
    }

    internal bool              IsHero;
    /// <summary>
    /// Reammo refills this to the level's MaxAmmo, and NeedReammo reports when it reaches zero.
    /// </summary>
    internal int               ammoCount;
    /// <summary>
    /// Update turns and aims the unit at lookTarget every frame. currentTarget is only stored and
    /// exposed through CurrentTarget. StartLookAtTarget sets both, StopLookAt clears only
    /// lookTarget and ClearCurrentTarget clears only currentTarget.
    /// </summary>
    internal Attackable        lookTarget;
    internal Attackable        currentTarget;

    public Attackable CurrentTarget
    {
        get
        {
            return currentTarget;
        }
        set
        {
            currentTarget = value;
        }
    }

    /// <summary>
    /// Die sets this to five seconds after death; Update starts sinking the corpse only after that
    /// time.
    /// </summary>
    private float              startDrownTime;
    private bool               isActive = true;
    private bool               seeTarget;
    /// <summary>
    /// Count of outstanding LockDeath calls from punch, drop, fly and stack-spin motions. A delayed
    /// Delete keeps polling while it is positive, so every LockDeath needs a matching UnlockDeath.
    /// </summary>
    private int                locked;

    /// <summary>
    /// ContinueToFollowTarget reads this pair; the unit chases followTraveler while it is farther
    /// away than followDistance.
    /// </summary>
    internal GraphTraveler followTraveler;
    private float followDistance;

    internal int level;

    /// <summary>
    /// defaultTarget is stored by SetTargetNode and used again by MoveToDefaultTarget. originalAi
    /// records the kind of the first AI replaced by SetSimpleAi or AddAI. ManualAwake does not
    /// reset it; DestroyForPool recreates that AI kind and then sets it back to None.
    /// </summary>
    private Node                  defaultTarget;
    private AbstractAI.AiType     originalAi;

    /// <summary>
    /// Returns all per-instance fields to defaults so a pooled object can be configured again. The
    /// references to attackable, graphTraveler, healthBar, shadow and ai are kept. animator is
    /// nulled, so the next DetectComponents fetches it again.
    /// </summary>
    public void ManualAwake()
    {
        state                   = MonsterState.Idle;
        animator                = null;
        realAnimator            = null;
        config                  = null;
        InternalPrefabConfig    = null;
        SpellContainer          = null;
        DeathSpellContainer     = null;
        Group                   = null;
        Stack                   = null;
        IsHero                  = false;
        ammoCount               = 0;
        lookTarget              = null;
        currentTarget           = null;
        startDrownTime          = 0;
        seeTarget               = false;
        isActive                = true;
        locked                  = 0;
        followTraveler          = null;
        followDistance          = 0;
        level                   = 0;
        defaultTarget           = null;

        realAnimator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Runs at the end of ConfigureComponents. It idles the traveler, restarts the real animator at
    /// normal speed, snaps the unit to its graph position and facing, and fills ammo. The icon name
    /// is the lower-cased kind name followed by the "-monster-icon16" suffix.
    /// </summary>
    internal void ManualStart()
    {
        graphTraveler.state = GraphTraveler.State.Idle;

        if (realAnimator != null)
        {
            realAnimator.enabled = true;
            realAnimator.speed = 1f;
        }

        graphTraveler.UpdatePosition();
        graphTraveler.LookToDirectionRaw();

        Reammo();

        graphTraveler.SetIcon(MonsterKind.ToString().ToLower() + "-monster-icon16");
    }

    /// <summary>
    /// Per-frame order matters. First look and aim, then follow while the AI is disabled, then
    /// promote to Walk, then handle the current state. The Death branch returns early, so the
    /// almost-dead check below runs only for living units.
    /// </summary>
    private void Update()
    {
        // Manual facing applies only when the traveler is not steering the unit itself.
        if (IsAlive() && lookTarget != null && !graphTraveler.moveAutomatic)
        {
            StartLookAt(lookTarget.transform.position);
            AimAt(lookTarget.transform.position);
        }

        if (ai != null && !ai.enabled)
            ContinueToFollowTarget();

        // This promotion runs before the switch, so a traveler that has just started walking is
        // handled by the Walk branch in the same frame.
        if (graphTraveler.state == GraphTraveler.State.Walk)
            SetState(MonsterState.Walk);

        switch (State)
        {
            case MonsterState.Walk:
                if (graphTraveler.state == GraphTraveler.State.Idle)
                    SetState(MonsterState.Idle);
                else
                    StartLookAt(graphTraveler.lookTarget);
                break;

            case MonsterState.Casting:
                // Casting ends as soon as the container reports no active cast; StopCast also
                // halts any movement.
                if (!SpellContainer.IsCasting())
                    StopCast();
                break;

            case MonsterState.Death:
                // Sinking starts five seconds after death and goes on until Delete removes the
                // object. It happens only when the UI is 3D.
                if (Time.time > startDrownTime)
                    if (The.ui.Is3D())
                        transform.position += Vector3.down * Time.deltaTime * DrownSpeed;

                return;
        }

        // In a network game only the owning peer decides on death; other peers learn of it through
        // DieRPC. The default arguments give a 5 second destroy delay and grant experience.
        if (attackable.IsAlmostDead() && State != MonsterState.Death)
            if (!NetworkLogic.IsNetworkGame() || attackable.IsNetworkOwner)
                Die(5);
    }

    /// <summary>
    /// Units whose MaxAmmo is 0 never need reammo. For example, MaxAmmo 3 with ammoCount 0 gives
    /// true, and MaxAmmo 0 always gives false.
    /// </summary>
    internal bool NeedReammo()
    {
        return ammoCount == 0 && config.UnitLevelConfig.MaxAmmo > 0;
    }

    public void Reammo()
    {
        ammoCount = config.UnitLevelConfig.MaxAmmo;
    }

    /// <summary>
    /// The reammo place is the spawn node of the unit's own graph. ConfigureComponents points
    /// attackable.graphTraveler at this unit's traveler, so both refer to the same position.
    /// </summary>
    public bool IsInReammoPlace()
    {
        return attackable.graphTraveler.graphPosition.IsAtNode(ReammoNode);
    }

    public Node ReammoNode
    {
        get
        {
            return graphTraveler.graph.Spawn;
        }
    }

    /// <summary>
    /// Also passes the flag on to the animator when one is present.
    /// </summary>
    internal bool SeeTarget
    {
        get
        {
            return seeTarget;
        }
        set
        {
            seeTarget = value;
            if (animator != null)
            {
                animator.SeeTarget = value;
            }
        }
    }

    public MonsterState State
    {
        get
        {
            return state;
        }
        // The setter is private and acts only on a real change; afterwards the animator's Death
        // flag is true exactly when the state is Death.
        private set
        {
            if (value != state)
            {
                state = value;
                if (animator != null)
                {
                    animator.Death = (state == MonsterState.Death);
                }
            }
        }
    }

    /// <summary>
    /// Death is terminal here: once dead, later calls are ignored, and only ManualAwake's direct
    /// write brings a unit back to Idle. Any state other than Walk or Casting stops the traveler.
    /// Death also puts the traveler into its Other state.
    /// </summary>
    public void SetState(MonsterState newState)
    {
        if (State == MonsterState.Death)
            return;

        State = newState;

        if (State != MonsterState.Walk && State != MonsterState.Casting)
            graphTraveler.StopMove();

        switch (State)
        {
            case MonsterState.Death:
                graphTraveler.state = GraphTraveler.State.Other;
                break;
        }
    }

    [RPC]
    public void DieRPC(float delayBeforeDestroy)
    {
        Die(delayBeforeDestroy, true);
    }

    /// <summary>
    /// Runs the full death sequence once: stats, the network broadcast, kill credit, the owner's
    /// OnDie with the buy cost, spell cleanup, corpse handling, resource and artifact drops, death
    /// spells, and then the delayed Delete.
    /// </summary>
    public void Die(float delayBeforeDestroy = 5, bool giveExp = true)
    {
        if (State == MonsterState.Death)
            return;

        Unfollow();
        UpdateKillStat();

        if (attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("DieRPC", RPCMode.Others, delayBeforeDestroy);
        }

        if (attackable.killer != null)
        {
            attackable.killer.OnKill(this, giveExp);
        }

        attackable.player.OnDie(config.BuyCost);

        if (SpellContainer != null)
        {
            SpellContainer.CancelSpellsForced();

            // A hero loses its spells and its caster link at death, which is why Delete removes
            // only non-hero spells.
            if (IsHero)
            {
                SpellContainer.CancelSpellsOnRemove();
                SpellContainer.RemoveMonsterSpells();
                SpellContainer.SetCaster(null);
            }
        }

        SetState(MonsterState.Death);
        InternalPrefabConfig.dieSound.Play(transform.position);
        startDrownTime = Time.time + 5;

        // The corpse stays visible and is registered in DeadCells when there is no group, the
        // group is active, or this is the last of its kind in the group. For example, in an
        // inactive group holding three of this kind the body is hidden at once and destroyed with
        // zero delay. Group.Remove runs after this check, so the count still includes this unit.
        bool shouldAttachToGraph = Group == null || Group.IsActive || Group[MonsterKind].Count == 1;
        if (shouldAttachToGraph)
        {
            HideDeadDuplicate();
            The.DeadCells.Add(attackable);
        }
        else
        {
            attackable.HideForced();
            delayBeforeDestroy = 0;
        }

        if (Group != null)
            Group.Remove(this, true, true);

        attackable.TryDropResources(config.BuyCost);

        // Artifacts drop only for enemies of the local player, only in campaign games, and only
        // for kinds listed in the drop table.
        if (The.Players.Local.IsEnemy(attackable.player) && Session.GameType == GameType.Campaign && ArtifactsSetup.MonsterDrop.ContainsKey(MonsterKind))
        {
            The.gameLogic.TryDropArtifacts(ArtifactsSetup.MonsterDrop[MonsterKind], graphTraveler.graphPosition, 1);
        }

        CastDeathSpell();
        StartCoroutine(Delete(delayBeforeDestroy));
    }

    /// <summary>
    /// Stats are kept from the local player's side. Losing one of the local player's own units
    /// counts as a loss, and any other player's unit counts as a kill. Heroes and ordinary units
    /// are counted separately.
    /// </summary>
    private void UpdateKillStat()
    {
        if (IsHero)
        {
            if (attackable.player == The.Players.Local)
                The.Players.Local.gameInfo.HeroLost();
            else
                The.Players.Local.gameInfo.HeroKilled();
        }
        else
        {
            if (attackable.player == The.Players.Local)
                The.Players.Local.gameInfo.MonsterLost(this);
            else
                The.Players.Local.gameInfo.MonsterKilled(this);
        }
    }

    /// <summary>
    /// Relies on DeathSpellContainer, which ConfigureComponents creates.
    /// </summary>
    private void CastDeathSpell()
    {
        foreach (var spell in DeathSpellContainer.allSpells)
            spell.Cast();
    }

    /// <summary>
    /// Removes the unit with none of the death effects: no stats, kill credit, RPC or drops. It
    /// hides the unit at once and calls Delete with no delay, which also skips the wait on death
    /// locks.
    /// </summary>
    public void Destroy()
    {
        if (SpellContainer != null)
        {
            SpellContainer.CancelSpellsForced();

            if (IsHero)
            {
                SpellContainer.SetCaster(null);
            }
        }

        SetState(MonsterState.Death);
        attackable.HideForced();

        if (Group != null)
            Group.Remove(this, true, false);

        StartCoroutine(Delete());
    }

    /// <summary>
    /// Shuts down the attackable, the traveler and the AI, waits and hides according to the delay,
    /// then destroys the object through the pool.
    /// </summary>
    private IEnumerator Delete(float? delayBeforeDestroy = null)
    {
        attackable.Die();
        graphTraveler.Die();

        if (ai != null) 
            ai.Disable();

        if (delayBeforeDestroy != null)
        {
            // With transparency and a delay above 1, it waits delay minus 1 and then fades over
            // the last second; a 5 second delay gives 4 + 1. A delay of 1 or less fades over the
            // whole delay, so a delay of 0 from Die hides the unit at once. Without transparency
            // it waits the full delay and then hides.
            if (UI.AllowTransaparency)
            {
                if (delayBeforeDestroy > 1)
                {
                    yield return new WaitForSeconds((float)delayBeforeDestroy - 1);
                    attackable.HideForced(1);
                    yield return new WaitForSeconds(1);
                }
                else if (UI.AllowTransaparency)
                {
                    attackable.HideForced((float)delayBeforeDestroy);
                    yield return new WaitForSeconds((float)delayBeforeDestroy);
                }
            }
            else
            {
                yield return new WaitForSeconds((float)delayBeforeDestroy);
                attackable.HideForced();
            }
        }
        else
        {
            attackable.HideForced();
        }

        attackable.buffs.Died();

        // Only delayed removals wait, polling every 0.25 s, until punch, drop, fly or spin motions
        // release their death locks.
        while (locked > 0 && delayBeforeDestroy != null)
            yield return new WaitForSeconds(0.25f);

        if (SpellContainer != null && !IsHero)
            SpellContainer.RemoveAll();

        The.DeadCells.Remove(attackable);

        attackable.enabled = false;
        graphTraveler.enabled = false;

        // When pooling is in use, OnDestroy is sent by hand and the animator is reset before the
        // object goes back through NetworkDestroy.
        if (ObjectPool.UsePool)
        {
            gameObject.SendMessage("OnDestroy");
            animator.Reset();
        }

        ObjectPool.NetworkDestroy(gameObject);
    }

    /// <summary>
    /// Readies a pooled instance for reuse. It resets the animator, destroys spells, stops every
    /// coroutine, and disables the attackable, traveler, health bar, animator and shadow.
    /// DetectComponents runs first because ManualAwake may have nulled animator.
    /// </summary>
    public void DestroyForPool()
    {
        if (ObjectPool.UsePool && animator != null)
        {
            animator.Reset();
        }

        if (SpellContainer != null && !IsHero)
        {
            SpellContainer.DestroyAll();
        }

        if (DeathSpellContainer != null)
        {
            DeathSpellContainer.DestroyAll();
        }

        StopAllCoroutines();

        DetectComponents();
        attackable.HideForced();

        attackable.enabled = false;
        graphTraveler.enabled = false;
        healthBar.enabled = false;
        animator.enabled = false;

        if (shadow != null)
        {
            shadow.enabled = false;
        }

        // A hero's AI is destroyed outright. For other units, an AI that was swapped out is
        // rebuilt as its recorded original kind and originalAi is cleared. The resulting AI is
        // left disabled with its coroutines stopped.
        if (ai != null)
        {
            if (IsHero)
            {
                Destroy(ai);
            }
            else
            {
                if (originalAi != AbstractAI.AiType.None)
                {
                    Destroy(ai);

                    switch (originalAi)
                    {
                        case AbstractAI.AiType.AbstractAI: ai = gameObject.AddComponent<AbstractAI>(); break;
                        case AbstractAI.AiType.MobAI: ai = gameObject.AddComponent<MobAI>(); break;
                        case AbstractAI.AiType.SkirmishHeroAI: ai = gameObject.AddComponent<SkirmishHeroAI>(); break;
                        case AbstractAI.AiType.SimpleMobAI: ai = gameObject.AddComponent<SimpleMobAI>(); break;
                        case AbstractAI.AiType.HeroAI: ai = gameObject.AddComponent<HeroAI>(); break;
                    }

                    originalAi = AbstractAI.AiType.None;
                }

                ai.enabled = false;
                ai.StopAllCoroutines();
            }
        }

        this.enabled = false;
    }

    internal bool IsAlive()
    {
        return State != MonsterState.Death;
    }

    /// <summary>
    /// Null-safe form that also treats a missing monster as not alive.
    /// </summary>
    internal static bool IsAlive(Monster monster)
    {
        return monster != null && monster.IsAlive();
    }

    /// <summary>
    /// Moving and attacking are currently gated only on being alive.
    /// </summary>
    internal bool CanMove()
    {
        return IsAlive();
    }

    internal bool CanAttack()
    {
        return IsAlive();
    }

    internal void StopCast()
    {
        if (State == MonsterState.Casting)
        {
            SetState(MonsterState.Idle);
            graphTraveler.StopMove();
        }
    }

    /// <summary>
    /// CancelSpellsOnWalk returning true lets the unit walk, and then it faces along its path.
    /// Otherwise the unit only turns toward the direction. With automatic set, the traveler steers,
    /// and Update then skips manual look-at.
    /// </summary>
    internal void StartMove(GraphDirection direction, bool automatic = true)
    {
        if (SpellContainer.CancelSpellsOnWalk())
        {
            StopLookAt();
            graphTraveler.StartMove(direction, automatic);
            TurnAutomatic();
        }
        else
            graphTraveler.Turn(direction);
    }

    /// <summary>
    /// A null target is ignored and the previous default target is kept.
    /// </summary>
    internal void SetTargetNode(Node target)
    {
        if (target != null)
        {
            defaultTarget = target;
            StartMove(defaultTarget.GetAnyGraphPosition());
        }
    }

    internal void ClearTargetNode()
    {
        defaultTarget = null;
    }

    /// <summary>
    /// Returns true only when movement starts now. If the unit is already at the target nothing
    /// happens. If spells block walking, the move is scheduled on the traveler and false is
    /// returned.
    /// </summary>
    internal bool StartMove(GraphPosition target)
    {
        if (!graphTraveler.graphPosition.IsEqual(target))
        {
            if (SpellContainer.CancelSpellsOnWalk())
            {
                StopLookAt();
                graphTraveler.StartMove(target);
                TurnAutomatic();
                return true;
            }

            graphTraveler.ScheduleMove(target);
        }

        return false;
    }

    public void StopMove()
    {
        if (State == MonsterState.Walk)
            SetState(MonsterState.Idle);

        graphTraveler.StopMove();
    }

    internal bool IsEnemy(Attackable otherMob)
    {
        return attackable.player.IsEnemy(otherMob.player);
    }

    public bool IsFriend(Attackable otherMob)
    {
        return attackable.player.IsFriend(otherMob.player);
    }

    /// <summary>
    /// Looks at a point one RealDirection step ahead of the current position.
    /// </summary>
    public void TurnAutomatic()
    {
        StartLookAt(transform.position + graphTraveler.RealDirection);
    }

    /// <summary>
    /// Cancels spells and disables the AI (when owned) and the traveler. With detachGroup, the unit
    /// also leaves its group and is placed into a new group of its player.
    /// </summary>
    public void Deactivate(bool detachGroup = false)
    {
        if (SpellContainer != null)
        {
            SpellContainer.CancelSpellsForced();
        }

        SetActive(false);

        if (detachGroup && Group != null)
        {
            Group.Remove(this, true, false);
            attackable.player.AddToNewGroup(attackable);
        }
    }

    /// <summary>
    /// The null check uses Unity's equality, which also treats a destroyed object as null. The unit
    /// is attached to the graph before its traveler is enabled again.
    /// </summary>
    public void Activate()
    {
        if (gameObject == null)
            return;

        graphTraveler.AttachToGraph();
        SetActive(true);
    }

    /// <summary>
    /// Only the owner switches the AI on or off, and ai must be set for an owner.
    /// </summary>
    private void SetActive(bool bActive)
    {
        if (attackable.IsOwner)
        {
            if (bActive)
            {
                ai.Enable();
            }
            else
            {
                ai.Disable();
            }
        }

        isActive = bActive;
        graphTraveler.enabled = bActive;
    }

    public bool IsActive()
    {
        return isActive;
    }

    /// <summary>
    /// Remote setup. A hero of a player who uses campaign progress takes that player's raw hero
    /// config; every other unit looks up the config by kind and level. The owner's offset is passed
    /// through unchanged so all peers place the unit alike.
    /// </summary>
    [RPC]
    private void ConfigureMonsterRPC(NetworkPlayer sender, int monsterKind, int level, string remoteName, Vector3 offset, bool hero)
    {
        PlayerClass player = The.Players.GetPlayer(sender);
        MonsterLevelConfig config = hero && player.UseCampaignProgress ? player.sessionPlayer.GetHeroConfigRaw() : MonstersSetup.GetMonsterLevelConfig((MonsterKind)monsterKind, level);
        ConfigureComponents(player, (MonsterKind)monsterKind, config, remoteName, level, hero, offset: offset);
    }

    /// <summary>
    /// Builds a live unit. It resets fields, validates the config, wires components, initializes
    /// the attackable and traveler, starts the health bar, creates the death spell container, runs
    /// ManualStart and enables the behaviours. The order matters: attackable.ManualStart reads the
    /// player and traveler assigned above it.
    /// </summary>
    public void ConfigureComponents(
        PlayerClass    player,
        MonsterKind    monsterKind,
        MonsterLevelConfig monsterConfig,
        string         remoteName,
        int            level,
        bool           hero,
        Node           spawn = null,
        bool           idle = false,
        Vector3?       offset = null)
    {
        ManualAwake();

        UnitPrefabConfig prefabConfig = PrefabLibrary.GetMonsterPrefabConfig(monsterKind, true);

        // Throws when HalfWidth is below 0.0001. ManualAwake has already run by then, so the
        // instance is left reset.
        if (monsterConfig.UnitLevelConfig.HalfWidth < 0.0001f)
        {
            throw new Exception(string.Format("Monster {0} has no HalfWidth", monsterKind));
        }

        name = remoteName;

        config = monsterConfig;
        InternalPrefabConfig = prefabConfig;
        
        IsHero = hero;
        this.level = level;
        
        DetectComponents();

        // Initialization
        attackable.ManualAwake();
        graphTraveler.ManualAwake();

        // ManualAwake already set state to Idle, so this assignment changes nothing and does not
        // touch the animator.
        State = MonsterState.Idle;
        animator.enabled = true;
        animator.ManualStart(this, attackable);
        animator.Idle = true;

        // Attackable
        attackable.player = player;
        attackable.config = monsterConfig.UnitLevelConfig;
        attackable.MaxHP = monsterConfig.UnitLevelConfig.MaxHP;
        attackable.HP = attackable.MaxHP;
        attackable.graphTraveler = graphTraveler;
        attackable.ClearVisibility();

        // True when the unit belongs to the local player in a network game.
        bool fromNetwork = attackable.player == The.Players.Local && NetworkLogic.IsNetworkGame();

        // GraphTraveler
        graphTraveler.config = monsterConfig.UnitLevelConfig;
        graphTraveler.player = player;
        graphTraveler.AllowRotation = true;
        var bestOffset = player.GetBestOffset(monsterConfig.UnitLevelConfig.MinZ, monsterConfig.UnitLevelConfig.MaxZ);
        // Without an explicit offset, z is shifted by the player's best offset. For example,
        // PositionOffset (0,0,0) with a best offset of 0.5 gives (0,0,-0.5). Heroes travel the
        // player's hero graph and other units the mob graph.
        if (offset == null)
            offset = monsterConfig.UnitLevelConfig.PositionOffset + new Vector3(0, 0, -bestOffset);
        graphTraveler.ManualStart(hero ? player.HeroGraph : player.MobGraph, spawn, (Vector3)offset, prefabConfig.VolumeKind);

        // Attackable
        attackable.ManualStart(fromNetwork);

        // Heal & Regen
        healthBar.ManualStart();

        DeathSpellContainer = new SpellContainer(attackable, animator, player);

        // Behaviours
        ManualStart();
        graphTraveler.enabled = true;
        healthBar.enabled = true;
        attackable.enabled = true;
        attackable.AutoHealEnabled = true;
        
        if (shadow != null)
        {
            shadow.enabled = true;
        }

        this.enabled = true;
    }

    /// <summary>
    /// Fills only references that are still null. shadow and ai may sit on child objects.
    /// </summary>
    private void DetectComponents()
    {
        if (attackable == null)
            attackable = GetComponent<Attackable>();

        if (graphTraveler == null)
            graphTraveler = GetComponent<GraphTraveler>();

        if (healthBar == null)
            healthBar = gameObject.GetComponent<HealthBar>();

        if (animator == null)
            animator = GetComponent<MobAnimator>();

        if (shadow == null)
            shadow = GetComponentInChildren<MonsterShadow>();

        if (ai == null)
            ai = GetComponentInChildren<AbstractAI>();
    }

    public void StartLookAt(Vector3 position)
    {
        graphTraveler.LookAt(position);
    }

    public void StartLookAtTarget(Attackable target)
    {
        lookTarget = target;
        currentTarget = target;
    }

    public void ClearCurrentTarget()
    {
        currentTarget = null;
    }

    public void AimAt(Vector3? position)
    {
        animator.AimAt(position);
    }

    public void StopLookAt()
    {
        lookTarget = null;
        graphTraveler.StopLookAt();
        AimAt(null);
    }

    public void Punch(Quaternion casterRotation, Vector3 effectPosition, SpellLevelConfig spellLevelConfig, float power)
    {
        Vector3 vec = GetPunchVelocity(casterRotation, effectPosition, spellLevelConfig, power);
        Punch(vec, true);
    }

    /// <summary>
    /// Takes the direction from the effect origin, shifted by the caster-rotated PunchOffset, to
    /// this unit, with z removed. It scales that by PunchSpeed × power × 100 / Mass and subtracts
    /// PunchResistance from the length. For example, speed 5, power 1 and Mass 100 give 5, and
    /// resistance 2 leaves 3. A result of zero or less gives no punch. Only the components along
    /// RealDirection and world up are returned.
    /// </summary>
    public Vector3 GetPunchVelocity(Quaternion casterRotation, Vector3 effectPosition, SpellLevelConfig spellLevelConfig, float power)
    {
        Vector3 normal = (this.transform.position - (effectPosition + casterRotation * spellLevelConfig.PunchOffset)).normalized;
        normal.z = 0;
        normal = normal.normalized;

        Vector3 vec = normal * spellLevelConfig.PunchSpeed * power * 100 / this.config.UnitLevelConfig.Mass;

        float k = vec.magnitude - this.config.UnitLevelConfig.PunchResistance;
        if (k <= Single.Epsilon)
            return Vector3.zero;

        vec = vec.normalized * k;
        Vector3 realDirection = graphTraveler.RealDirection;

        Vector3 forwardVelocity = Vector3.Dot(vec, realDirection) * realDirection;
        Vector3 upVelocity = Vector3.Dot(vec, Vector3.up) * Vector3.up;
        return forwardVelocity + upVelocity;
    }

    /// <summary>
    /// Speeds under 0.01 (squared 0.0001) are ignored. In a network game the punch is sent to the
    /// others and then applied locally.
    /// </summary>
    public void Punch(Vector3 velocity, bool detachGroup = false)
    {
        if (velocity.sqrMagnitude < 0.0001f)
            return;

        if (NetworkLogic.IsNetworkGame())
        {
            GetComponent<NetworkView>().RPC("PunchRPC", RPCMode.Others, velocity, detachGroup);
        }

        PunchRPC(velocity, detachGroup);
    }

    [RPC]
    public void PunchRPC(Vector3 velocity, bool detachGroup)
    {
        StartCoroutine(PunchCoroutine(velocity, detachGroup));
    }

    /// <summary>
    /// Flight lasts -vy / g × 2, the time to rise and fall back to the same height; vy 4.905 with g
    /// -9.81 gives 1 s. The unit is deactivated and death-locked while airborne, then reactivated
    /// and unlocked.
    /// </summary>
    private IEnumerator PunchCoroutine(Vector3 velocity, bool detachGroup)
    {
        Timer t = new Timer(-velocity.y / Physics.gravity.y * 2);
        Deactivate(detachGroup);
        LockDeath();

        while (!t.IsEnded())
        {
            transform.position += velocity * Time.deltaTime;
            velocity += Physics.gravity * Time.deltaTime;

            yield return null;
        }

        Activate();
        UnlockDeath();
    }

    /// <summary>
    /// Going below zero only logs a warning; the counter is not clamped.
    /// </summary>
    public void UnlockDeath()
    {
        locked--;

        if (locked < 0)
            Debug.LogWarning("Locked < 0");
    }

    public void LockDeath()
    {
        locked++;
    }

    public bool IsLocked()
    {
        return locked > 0;
    }

    public void SetGroup(MonsterGroup group, MonsterStack stack)
    {
        Group = group;
        Stack = stack;
    }

    /// <summary>
    /// Waits for the landing and then switches the unit from Flying to Ground.
    /// </summary>
    protected IEnumerator DropAndChangeCategoryCoroutine(Vector3 whereToDrop, float damage, DamageEffect damageEffect)
    {
        yield return StartCoroutine(DropCoroutine(whereToDrop, damage, damageEffect));

        attackable.ChangeUnitCategory(UnitCategory.Flying, UnitCategory.Ground);
    }

    public void Drop(Vector3 whereToDrop, float damage = 0f, DamageEffect damageEffect = DamageEffect.None, bool forcedNetwork = false)
    {
        StartCoroutine(DropCoroutine(whereToDrop, damage, damageEffect));

        // Precedence makes this (forcedNetwork and network game) or network owner. Remote copies
        // always receive zero damage, so only this peer applies the given damage.
        if (forcedNetwork && NetworkLogic.IsNetworkGame() || attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("DropRPC", RPCMode.Others, whereToDrop, 0f, (int)damageEffect);
        }
    }

    [RPC]
    public void DropRPC(Vector3 whereToDrop, float damage, int damageEffect)
    {
        StartCoroutine(DropCoroutine(whereToDrop, damage, (DamageEffect)damageEffect));
    }

    public void FlyTo(Vector3 whereToDrop, Vector3 initialVelocity, float normSpeed, bool forcedNetwork = false)
    {
        StartCoroutine(FlyToCoroutine(whereToDrop, initialVelocity, normSpeed));

        if (forcedNetwork && NetworkLogic.IsNetworkGame() || attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("FlyToRPC", RPCMode.Others, whereToDrop, initialVelocity, normSpeed);
        }
    }

    [RPC]
    public void FlyToRPC(Vector3 whereToDrop, Vector3 initialVelocity, float normSpeed)
    {
        StartCoroutine(FlyToCoroutine(whereToDrop, initialVelocity, normSpeed));
    }

    /// <summary>
    /// Fall time comes from the height difference. The horizontal velocity covers the x/z gap in
    /// that time, for example 2 units in 0.5 s gives speed 4, and gravity builds the vertical fall.
    /// A destroyed object ends the coroutine before the hit and unlock.
    /// </summary>
    protected internal IEnumerator DropCoroutine(Vector3 whereToDrop, float damage, DamageEffect damageEffect)
    {
        LockDeath();

        float time = MathUtils.GetDropTime(transform.position.y - whereToDrop.y);
        if (time > 0.0001f)
        {
            Vector3 velocity = (whereToDrop - transform.position) / time;
            velocity.y = 0;

            Timer t = new Timer(time);
            while (!t.IsEnded())
            {
                if (gameObject == null)
                    yield break;

                transform.position += velocity * Time.deltaTime;
                velocity += Physics.gravity * Time.deltaTime;
                yield return null;
            }
        }

        // On landing it applies the hit with no source, reactivates the unit and releases its
        // death lock.
        attackable.Hit(damage, damageEffect, null);
        Activate();
        UnlockDeath();
    }

    /// <summary>
    /// Over the first second, velocity blends from initialVelocity to a straight course at
    /// normSpeed toward the target; at 0.5 s each weighs half. Flight ends within 0.1 units of the
    /// target or after 2 seconds.
    /// </summary>
    protected IEnumerator FlyToCoroutine(Vector3 whereToDrop, Vector3 initialVelocity, float normSpeed)
    {
        LockDeath();

        Vector3 velocity = initialVelocity;
        float startTime = Time.time;

        Timer t = new Timer(2);
        float path;
        do
        {
            if (gameObject == null)
                yield break;

            transform.position += velocity * Time.deltaTime;

            path = Vector3.Distance(transform.position, whereToDrop);

            velocity = Vector3.Lerp(
                initialVelocity,
                (whereToDrop - transform.position).normalized * normSpeed,
                Mathf.Clamp01(Time.time - startTime));

            yield return null;
        } while (path > 0.1f && !t.IsEnded());

        Activate();
        UnlockDeath();
    }

    /// <summary>
    /// A target is in front when the graph direction toward it matches the player's default
    /// direction.
    /// </summary>
    public bool IsTargetInFront(Attackable target)
    {
        GraphDirection direction = GetDirectionToTarget(target);

        return direction == attackable.player.DefaultDirection;
    }

    private GraphDirection GetDirectionToTarget(Attackable target)
    {
        return Graph.GetDirection(attackable.Position, target.Position);
    }

    /// <summary>
    /// Hides older corpses of the same kind that lie within 1 unit of this one, so stacked deaths
    /// leave a single body. They are gathered into a list first so DeadCells is not changed while
    /// its query is being enumerated.
    /// </summary>
    public void HideDeadDuplicate()
    {
        var attackablesInRange = new List<Attackable>();

        foreach (var attackable in The.DeadCells.GetAttackablesInRange(this.attackable.player.player, graphTraveler.WorldPosition, 1))
        {
            if (attackable != this.attackable && 
                attackable.monster.MonsterKind == MonsterKind && 
                Vector3.Distance(transform.position, attackable.transform.position) < 1)
                attackablesInRange.Add(attackable);
        }

        foreach (var attackable in attackablesInRange)
        {
            The.DeadCells.Remove(attackable);
            attackable.HideForced();
        }
    }

    public bool IsLookingToDefaultTarget()
    {
        return attackable.player.DefaultDirection == graphTraveler.graphPosition.GetDirection();
    }

    public void Turn(GraphDirection direction)
    {
        graphTraveler.Turn(direction);
    }

    /// <summary>
    /// Swaps in a SimpleMobAI that takes over the old AI's monster, attackable, spell container and
    /// idle state. Only the first swap records the original kind, and an original other than MobAI
    /// is logged but still replaced.
    /// </summary>
    public void SetSimpleAi()
    {
        AbstractAI replacedAi = ai;
        ai = gameObject.AddComponent<SimpleMobAI>();
        ai.ManualAwake();
        ai.monster      = replacedAi.monster;
        ai.attackable   = replacedAi.attackable;
        ai.attackable.ai = ai;

        ai.SpellContainer = replacedAi.SpellContainer;
        ai.ManualStart(replacedAi.IsIdle());

        if (originalAi == AbstractAI.AiType.None)
        {
            originalAi = replacedAi.GetAI();

            if (originalAi != AbstractAI.AiType.MobAI)
            {
                Debug.LogError("Cannot replace " + originalAi + " to SimpleAI");
            }
        }

        Destroy(replacedAi);
    }

    /// <summary>
    /// Replaces current AI with a new one (passed in template).
    /// </summary>
    public void AddAI<T>() where T : AbstractAI
    {
        var oldAi = ai;
        attackable.ai = ai = (AbstractAI)gameObject.AddComponent<T>();
        ai.ManualAwake();
        ai.monster = this;
        ai.attackable = attackable;
        ai.enabled = true;

        ai.SpellContainer = this.SpellContainer;
        ai.ManualStart(false);

        if (oldAi != null)
        {
            if (originalAi == AbstractAI.AiType.None)
                originalAi = oldAi.GetAI();

            Destroy(oldAi);
        }
    }

    public void SetPlayer(PlayerClass player)
    {
        attackable.SetPlayer(player);
    }

    public void DropAndChangeCategory(Vector3 whereToDrop, float damage, DamageEffect effect)
    {
        StartCoroutine(DropAndChangeCategoryCoroutine(whereToDrop, damage, effect));
    }

    /// <summary>
    /// Returns whether a follow target is set. The unit moves while farther than followDistance and
    /// stops once inside it; with distance 2, a gap of 3 moves and a gap of 1.5 stops.
    /// </summary>
    public bool ContinueToFollowTarget()
    {
        if (followTraveler != null)
        {
            if (Vector3.Distance(followTraveler.WorldPosition, graphTraveler.WorldPosition) > followDistance)
                StartMove(followTraveler.graphPosition);
            else
                StopMove();

            return true;
        }

        return false;
    }

    public void Follow(GraphTraveler target, float extraDistance)
    {
        followTraveler = target;
        followDistance = extraDistance;
    }

    public void Unfollow()
    {
        followTraveler = null;
    }

    public void SetScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Pushes the new level config to the attackable and the traveler; the prefab config stays
    /// unchanged.
    /// </summary>
    public void SetConfig(MonsterLevelConfig newConfig)
    {
        config = newConfig;
        attackable.SetConfig(newConfig.UnitLevelConfig);
        graphTraveler.SetConfig(newConfig.UnitLevelConfig);
    }

    /// <summary>
    /// Spins locally and, when the caster is network owner, sends the caster's view ID. Remote
    /// copies pass null victims, so stack velocities are recorded only here.
    /// </summary>
    public void RotateStack(Attackable caster, Dictionary<MonsterStack, Vector3> victims)
    {
        StartCoroutine(RotateStackCoroutine(caster, victims));

        if (caster.isNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("RotateStackRPC", RPCMode.Others, caster.GetComponent<NetworkView>().viewID);
        }
    }

    [RPC]
    public void RotateStackRPC(NetworkViewID caster)
    {
        var casterCell = NetworkView.Find(caster).GetComponent<Attackable>();

        StartCoroutine(RotateStackCoroutine(casterCell, null));
    }

    /// <summary>
    /// Deactivates the stack and death-locks each member. It then orbits them around the caster for
    /// as long as the caster lives; this coroutine itself never unlocks or reactivates them.
    /// </summary>
    private IEnumerator RotateStackCoroutine(Attackable caster, Dictionary<MonsterStack, Vector3> victims)
    {
        Stack.Deactivate();
        foreach (var monster in Stack)
        {
            monster.LockDeath();
        }

        float started = Time.time;
        MonsterLevelConfig victimConfig = Stack.Visible.config;
        // This value is an angular speed in radians per second. With Mass 100 and a random factor
        // of 1 it is 2π, one circle per second.
        float rotationPeriod = UnityEngine.Random.Range(1.0f, 1.5f) * (float)Math.PI * 2 * 100 / victimConfig.UnitLevelConfig.Mass;
        float height = UnityEngine.Random.Range(1.0f, 3.0f);
        float radius = UnityEngine.Random.Range(1.0f, 1.5f);

        Monster first = null;
        foreach (Monster monster in Stack)
        {
            first = monster;
            break;
        }

        Vector3 initialPos = first.transform.position;
        List<Monster> monsters = new List<Monster>();
        foreach (Monster monster in Stack)
            monsters.Add(monster);

        while (caster.IsAlive())
        {
            float t = Time.time - started;
            // Members circle at radius r in x and 3r in z, and rise by t up to the random height.
            // The Lerp weight min(height, t) is clamped to 1, so members reach the orbit one
            // second after starting.
            Vector3 rot = new Vector3(((float)Math.Cos((double)(t * rotationPeriod))) * radius, Math.Min(t, height), ((float)Math.Sin((double)(t * rotationPeriod))) * radius);
            rot.z *= 3;
            Vector3 newPos = caster.Position + rot;
            Vector3 lastPos = transform.position;

            Vector3 newRealPos = Vector3.Lerp(initialPos, newPos, Mathf.Min(height, t));
            Quaternion q = Quaternion.Euler(0, -t * rotationPeriod * 180 / Mathf.PI, 0);
            foreach (Monster monster in monsters)
                if (monster != null)
                    monster.transform.position = newRealPos;

            if (!graphTraveler.Is2D)
                foreach (Monster monster in monsters)
                    if (monster != null)
                        monster.transform.rotation = q;
            
            if (victims != null)
                victims[Stack] = (newRealPos - lastPos) / Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Broadcasts in any network game and passes the flag as 1 or 0.
    /// </summary>
    public void ActivateStackAndRPC(bool attachToGraph)
    {
        Stack.ActivateStackAndUnlockDeath(attachToGraph);

        if (NetworkLogic.IsNetworkGame())
        {
            GetComponent<NetworkView>().RPC("ActivateStackRPC", RPCMode.Others, attachToGraph ? 1 : 0);
        }
    }

    [RPC]
    private void ActivateStackRPC(int attachToGraph)
    {
        Stack.ActivateStackAndUnlockDeath(attachToGraph == 0 ? false : true);
    }

    public bool IsInitialWalking()
    {
        return graphTraveler.IsOnSpawnEdge();
    }

    public void RemoveMonsterIn(float effectDuration, float delayBeforeDestroy)
    {
        StartCoroutine(RemoveMonster(effectDuration, delayBeforeDestroy));
    }

    /// <summary>
    /// Waits for the effect to finish, then runs the normal death with the given destroy delay.
    /// </summary>
    private IEnumerator RemoveMonster(float effectDuration, float delayBeforeDestroy)
    {
        yield return new WaitForSeconds(effectDuration);

        Die(delayBeforeDestroy);
    }

    /// <summary>
    /// With no default target stored, any pending move to a position is cancelled instead.
    /// </summary>
    public void MoveToDefaultTarget()
    {
        if (defaultTarget != null)
            StartMove(defaultTarget.GetAnyGraphPosition());
        else
            graphTraveler.CancelMoveToPosition();
    }

    public bool ShowBullets()
    {
        return config.ShowBullets;
    }

    public void FinishReset()
    {
        if (realAnimator != null)
            realAnimator.enabled = false;
    }
}
