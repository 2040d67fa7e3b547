using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every spell: an attack, an ability or a unit build, living on its own object next to
/// its SpellPrefabConfig. A cast pays the cost, plays the casting animation for CastTime (after a
/// touch spell's target is chosen), then runs SpellAction, which ends with DoCooldown. While a
/// spell casts, its container lets no other spell start (AllowNextSpell).
/// </summary>
public abstract class Spell : MonoBehaviour {
    internal SpellKind spellKind;
    internal SpellLevelConfig config;
    internal SpellContainer spellContainer;
    internal PlayerClass player;
    internal Attackable caster;
    internal MobAnimator animator;
    internal ISpellListener listener;

    /// <summary>
    /// Cheaper drawing of the spell's button.
    /// </summary>
    public bool UseFastGUI;

    /// <summary>
    /// Absolute time (Time.time) from which the spell may be cast again.
    /// </summary>
    protected internal float delayTillNextAttack;
    internal float VisualCooldownSize;
    internal float? CastTimeEnded;
    internal int CastCount;
    internal bool ActionIsAllowed { get; private set; }

    private SpellState state = SpellState.Idle;
    private SpellPrefabConfig prefab;
    private Attackable actionTarget;

    public SpellPrefabConfig prefabConfig {
        get {
            if (prefab == null) {
                prefab = GetComponent<SpellPrefabConfig>();
            }
            return prefab;
        }
    }

    internal SpellState spellState {
        get { return state; }
        set {
            if (state == value) {
                return;
            }
            SpellState old = state;
            state = value;
            if (listener != null) {
                listener.SpellStateChanged(old, value);
            }
        }
    }

    #region what the subclasses change

    public virtual void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator) {
        this.spellContainer = spellContainer;
        this.player = player;
        this.caster = caster;
        this.animator = animator;
        if (prefabConfig != null) {
            spellKind = prefabConfig.SpellKind;
        }
        state = SpellState.Idle;
        delayTillNextAttack = 0;
        CastTimeEnded = null;
        ActionIsAllowed = false;
    }

    /// <summary>
    /// Whether the spell is aimed at a unit (the AI and the UI look one up before casting).
    /// </summary>
    public virtual bool WantsTarget {
        get { return true; }
    }

    /// <summary>
    /// Whether only a living caster can cast it (false for spells of the player, such as builds).
    /// </summary>
    public virtual bool RequiresCaster {
        get { return true; }
    }

    public virtual TouchInputKind RequiresTouchInput {
        get { return TouchInputKind.None; }
    }

    /// <summary>
    /// Several entries of the spell may wait in the queue.
    /// </summary>
    public virtual bool AllowDuplication {
        get { return false; }
    }

    protected virtual bool UsePrediction {
        get { return false; }
    }

    public virtual SpellKind animatorSpellKind {
        get { return spellKind; }
    }

    public virtual GameResources CastCost {
        get { return config.CastCost; }
    }

    /// <summary>
    /// The time from which it may be cast again, counting the cooldown of its cooldown group.
    /// </summary>
    public virtual float DelayTillNextAttack {
        get {
            float group = spellContainer != null ? spellContainer.GetGroupCooldown(config.ColldownGroup) : 0;
            return Mathf.Max(delayTillNextAttack, group);
        }
        set { delayTillNextAttack = value; }
    }

    public virtual bool CanBeTargeted(Attackable victim) {
        return Attackable.IsAlive(victim) && FitCategory(victim);
    }

    public virtual bool FitCategory(Attackable otherMob) {
        return config.FitCategory(player, otherMob);
    }

    internal virtual bool IsBetterTarget(Attackable a, Attackable b) {
        return DefaultIsBetterTarget(a, b);
    }

    public virtual bool CheckCaster(bool isAutomatic = false) {
        if (!RequiresCaster) {
            // The player's own spells have no caster; a unit's have none only while it is dead.
            return caster != null || spellContainer == player.CustomSpellContainer;
        }
        if (!Attackable.IsAlive(caster)) {
            return false;
        }
        return caster.monster == null || caster.monster.IsActive();
    }

    /// <summary>
    /// Answers whether the spell goes into a queue that holds queueSize entries.
    /// </summary>
    public virtual bool OnEnqueue(int queueSize) {
        return true;
    }

    /// <summary>
    /// The player takes the spell out of the queue (a second click); false keeps it queued.
    /// </summary>
    public virtual bool OnManualDequeue() {
        return true;
    }

    /// <summary>
    /// The queue hands the spell on to be cast.
    /// </summary>
    public virtual void OnAutoDequeue() {
    }

    protected virtual void StartSpellAnimation() {
        if (animator != null) {
            animator.Casting(animatorSpellKind, true);
        }
    }

    protected virtual void AnimateShooting(Attackable victim = null) {
        if (animator != null) {
            animator.Casting(animatorSpellKind, false);
            animator.Shooting(animatorSpellKind, true, victim);
        }
    }

    /// <summary>
    /// What the spell does to the target; the default spell does its damage.
    /// </summary>
    protected internal virtual void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        UnpredictTarget(theTarget);
        if (theTarget != null) {
            float damage = GetDamage(theTarget);
            if (damage > 0.0001f) {
                theTarget.Hit(damage, config.DamageEffects, caster, player);
            }
        }
    }

    /// <summary>
    /// Runs once the cast time is over: the effect on the target, then the cooldown.
    /// </summary>
    protected virtual IEnumerator SpellAction(Attackable target) {
        if (spellState != SpellState.Casting) {
            UnpredictTarget(target);
            yield break;
        }
        if (WantsTarget && !Attackable.IsAlive(target)) {
            UnpredictTarget(target);
            StopShooting();
            yield break;
        }
        Vector3 casterPosition = caster != null ? caster.transform.position : Vector3.zero;
        Vector3 targetPosition = target != null ? target.Position : casterPosition;
        DoEffectWithAnimation(target, casterPosition, targetPosition);
        if (caster != null && prefabConfig != null && prefabConfig.attackSound != null) {
            prefabConfig.attackSound.Play(caster.transform.position);
        }
        StartCoroutine(EndShotAnimation());
        yield return StartCoroutine(DoCooldown());
    }

    private IEnumerator EndShotAnimation() {
        yield return new WaitForSeconds(0.2f);
        if (animator != null && spellState != SpellState.Casting) {
            animator.Shooting(animatorSpellKind, false);
        }
    }

    protected virtual void PredictTarget(Attackable someTarget) {
    }

    protected virtual void UnpredictTarget(Attackable someTarget) {
    }

    public virtual void UnpredictAllTargets() {
    }

    /// <summary>
    /// Stops the cast: nothing happens, the cost is not given back, and the container may cast
    /// again.
    /// </summary>
    public virtual void Cancel() {
        if (spellState == SpellState.Casting) {
            StopAllCoroutines();
            spellState = Time.time < DelayTillNextAttack ? SpellState.Cooldown : SpellState.Idle;
        }
        ActionIsAllowed = false;
        actionTarget = null;
        UnpredictAllTargets();
        StopShooting();
    }

    /// <summary>
    /// The spell leaves its container (its caster died or it is removed).
    /// </summary>
    public virtual void CancelRemove() {
        Cancel();
        if (spellContainer != null) {
            spellContainer.RemoveFromQueue(this);
        }
    }

    /// <summary>
    /// The button of a spell being cast is pressed again.
    /// </summary>
    public virtual void ToggleCast() {
        if (spellState == SpellState.Casting && (!ActionIsAllowed || config.CanCancelCast)) {
            Cancel();
        }
    }

    /// <summary>
    /// A touch spell starts waiting for its target.
    /// </summary>
    public virtual void Activated() {
        actionTarget = null;
    }

    public virtual bool ProcessGraphTouchInput(GraphPosition position) {
        return false;
    }

    /// <summary>
    /// A touch at a screen point: the best target near it becomes the spell's target.
    /// </summary>
    public void ProcessScreenTouchInput(Vector2 position) {
        if (The.camera != null) {
            actionTarget = GetBestAttackableNearRay(The.camera.ScreenPointToRay(position), 3f);
        }
    }

    protected virtual Attackable GetBestVictim() {
        Vector3 center = caster != null ? caster.Position : Vector3.zero;
        IEnumerable<Attackable> candidates = caster != null
            ? The.Cells.GetAttackablesInRange(TargetPlayers, center, config.AttackRange)
            : OfTargetPlayers(The.Cells.GetAllUnits());
        Attackable best = null;
        foreach (var candidate in candidates) {
            if (CanBeTargeted(candidate) && (caster == null || IsInRangeAndVision(candidate))
                && (best == null || IsBetterTarget(candidate, best))) {
                best = candidate;
            }
        }
        return best;
    }

    public virtual List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind) {
        return ToPopupBase(currentConfig);
    }

    public virtual KeyValuePair<string, string> GetPopupParam(SpellParamKind spellParamKind, float value) {
        return new KeyValuePair<string, string>(spellParamKind.ToString(), Utils.NormSigned(value));
    }

    #endregion

    #region casting

    public bool IsCasting() {
        return spellState == SpellState.Casting;
    }

    /// <summary>
    /// Not casting and with its cooldown over.
    /// </summary>
    public bool IsIdle() {
        return spellState != SpellState.Casting && Time.time >= DelayTillNextAttack - 0.0001f;
    }

    public bool IsInQueue {
        get { return spellContainer != null && spellContainer.GetQueueSize(this) > 0; }
    }

    public float CastTime {
        get { return config.CastTime; }
    }

    public bool CanCastIgnoringMoneyCheck() {
        return enabled && spellState != SpellState.Casting && Time.time >= DelayTillNextAttack
            && spellContainer != null && spellContainer.AllowNextSpell && CheckCaster(false);
    }

    public bool CanCast(bool isAutomatic = false) {
        return CanCastIgnoringMoneyCheck() && CheckCaster(isAutomatic) && player != null && player.Fits(CastCost, caster);
    }

    /// <summary>
    /// Casts at the target (which a spell that wants one must be given); ignoreCost casts for
    /// free. False when the spell cannot be cast now.
    /// </summary>
    public bool Cast(Attackable target = null, bool isAutomatic = false, bool ignoreCost = false) {
        if (!CanCastIgnoringMoneyCheck() || !CheckCaster(isAutomatic)) {
            return false;
        }
        if (WantsTarget && RequiresTouchInput == TouchInputKind.None && (target == null || !CanBeTargeted(target))) {
            return false;
        }
        if (!ignoreCost) {
            GameResources cost = CastCost;
            if (!player.Fits(cost, caster) || !player.Consume(cost)) {
                return false;
            }
            if (cost != null && cost[ResourceType.Energy] > 0 && caster != null) {
                caster.ConsumeEnergy(cost[ResourceType.Energy]);
            }
        }

        spellContainer.AllowNextSpell = false;
        spellContainer.RemoveFromQueue(this, true);
        spellState = SpellState.Casting;
        CastTimeEnded = null;
        ActionIsAllowed = RequiresTouchInput == TouchInputKind.None;
        actionTarget = null;
        if (caster != null && caster.monster != null && caster.monster.State != MonsterState.Death) {
            caster.monster.SetState(MonsterState.Casting);
        }
        PredictTarget(target);
        StartSpellAnimation();
        StartCoroutine(CastRoutine(target));
        return true;
    }

    private IEnumerator CastRoutine(Attackable target) {
        // A touch spell waits for the player to choose where it goes.
        while (!ActionIsAllowed) {
            if (spellState != SpellState.Casting) {
                yield break;
            }
            if (!CheckCaster(false)) {
                Cancel();
                yield break;
            }
            yield return null;
        }
        if (actionTarget != null) {
            target = actionTarget;
        }

        if (config.CastTime > 0.0001f) {
            yield return new WaitForSeconds(config.CastTime);
        }
        if (spellState != SpellState.Casting) {
            UnpredictTarget(target);
            yield break;
        }
        if (!CheckCaster(false)) {
            Cancel();
            yield break;
        }
        CastTimeEnded = Time.time;
        yield return StartCoroutine(SpellAction(target));
    }

    /// <summary>
    /// Lets a touch spell go on, at the given target when there is one.
    /// </summary>
    public void AllowAction(Attackable target = null) {
        if (target != null) {
            actionTarget = target;
        }
        ActionIsAllowed = true;
    }

    protected void DoEffectWithAnimation(Attackable target, Vector3 casterPosition, Vector3 targetPosition) {
        AnimateShooting(target);
        Effect(casterPosition, targetPosition, target);
    }

    /// <summary>
    /// Starts the cooldown, counted from the end of the cast time (from now with
    /// ignoreWithdrawTime). Unless comboCharge (the action goes on), the container may cast the
    /// next spell at once. The spell is Idle again when the cooldown is over (at once with
    /// expires, otherwise once IsIdle allows it).
    /// </summary>
    protected IEnumerator DoCooldown(float? cooldown = null, bool expires = false, bool ignoreWithdrawTime = false, bool comboCharge = false) {
        ++CastCount;
        if (cooldown == null) {
            cooldown = config.CooldownDelay;
        }
        if (CastTimeEnded == null || ignoreWithdrawTime) {
            CastTimeEnded = Time.time;
        }
        float next = CastTimeEnded.Value + cooldown.Value;
        DelayTillNextAttack = next;
        VisualCooldownSize = next - Time.time;
        if (config.ColldownGroup != SpellCooldownGroup.None) {
            spellContainer.SetGroupCooldown(config.ColldownGroup, Time.time + config.GlobalCooldown);
        }
        spellState = SpellState.Cooldown;
        if (!comboCharge) {
            spellContainer.AllowNextSpell = true;
        }

        float left = next - Time.time;
        if (left > 0.0001f) {
            yield return new WaitForSeconds(left);
        }
        CastTimeEnded = null;
        if (spellState == SpellState.Cooldown && (expires || IsIdle())) {
            spellState = SpellState.Idle;
        }
    }

    /// <summary>
    /// The shooting is over: the animations stop and the container may cast again.
    /// </summary>
    protected virtual void StopShooting() {
        if (animator != null) {
            animator.Shooting(animatorSpellKind, false);
            animator.Casting(animatorSpellKind, false);
        }
        if (spellState == SpellState.Casting) {
            spellState = Time.time < DelayTillNextAttack ? SpellState.Cooldown : SpellState.Idle;
        }
        if (spellContainer != null) {
            spellContainer.AllowNextSpell = true;
        }
    }

    /// <summary>
    /// Stops shooting, after the shot's animation has had a moment when waitAnimation.
    /// </summary>
    protected IEnumerator StopShootingRoutine(bool waitAnimation = true) {
        if (waitAnimation) {
            yield return new WaitForSeconds(0.2f);
        }
        StopShooting();
    }

    /// <summary>
    /// Waits until the animator's parameter reaches the value (an animation event), at most a
    /// second.
    /// </summary>
    protected IEnumerator WaitForAnimationFloat(string paramName, float value) {
        var timeout = new Timer(1f);
        while (animator != null && !animator.FitsFloat(paramName, value) && !timeout.IsEnded()) {
            yield return null;
        }
    }

    public float GetCooldownPercent() {
        float left = DelayTillNextAttack - Time.time;
        if (left <= 0 || VisualCooldownSize <= 0.0001f) {
            return 0;
        }
        return Mathf.Clamp01(left / VisualCooldownSize);
    }

    public int GetCooldownSeconds() {
        return Mathf.Max(0, Mathf.CeilToInt(DelayTillNextAttack - Time.time));
    }

    /// <summary>
    /// LateUpdate, as several spells have an Update of their own.
    /// </summary>
    private void LateUpdate() {
        if (spellState == SpellState.Cooldown && IsIdle()) {
            spellState = SpellState.Idle;
        }
        // The container has no update of its own: its spells run its queue.
        if (spellContainer != null) {
            spellContainer.ProcessQueue();
        }
    }

    #endregion

    #region targets

    /// <summary>
    /// The sides the spell may hit: the friends of its player for a spell on friends, else its
    /// enemies.
    /// </summary>
    public List<PlayerClass> TargetPlayers {
        get {
            if (config.Kind != SpellTarget.OnFriend) {
                return player.Enemies;
            }
            var result = new List<PlayerClass>();
            foreach (var side in The.Players.players.Values) {
                if (side == player || player.IsFriend(side)) {
                    result.Add(side);
                }
            }
            return result;
        }
    }

    private List<Attackable> OfTargetPlayers(List<Attackable> units) {
        var sides = TargetPlayers;
        units.RemoveAll(u => !sides.Contains(u.player));
        return units;
    }

    public virtual float GetDamage(Attackable target) {
        return config.GetDamage(target);
    }

    /// <summary>
    /// Within the attack range (times k, from body to body, not nearer than MinAttackRange), where
    /// the target will be in time seconds if it walks on.
    /// </summary>
    public bool IsInRange(Attackable target, float time = 0, float k = 1) {
        if (target == null) {
            return false;
        }
        Vector3 from = caster != null ? caster.Position : (player != null && player.Main != null ? player.Main.transform.position : target.Position);
        Vector3 to = target.Position;
        if (time > 0 && target.graphTraveler != null && target.graphTraveler.state == GraphTraveler.State.Walk) {
            to += target.graphTraveler.RealDirection.normalized * target.graphTraveler.GetSpeed() * time;
        }
        float distance = Vector3.Distance(from, to);
        float bodies = (target.config != null ? target.config.HalfWidth : 0) + (caster != null && caster.config != null ? caster.config.HalfWidth : 0);
        float gap = Mathf.Max(0, distance - bodies);
        return gap <= config.AttackRange * k + 0.0001f && distance >= config.MinAttackRange;
    }

    public bool IsInRangeAndVision(Attackable target, float k = 1) {
        return IsInRange(target, 0, k) && (The.gameLogic == null || The.gameLogic.IsVisible(player, target, caster));
    }

    /// <summary>
    /// Whether the caster faces the target within MaxFireAngle (always, without a limit).
    /// </summary>
    public bool IsInAngle(Transform target) {
        if (caster == null || target == null || config.MaxFireAngle <= 0.0001f) {
            return true;
        }
        Vector3 forward = caster.transform.forward;
        Vector3 direction = target.position - caster.transform.position;
        forward.y = 0;
        direction.y = 0;
        if (direction.sqrMagnitude < 0.0001f || forward.sqrMagnitude < 0.0001f) {
            return true;
        }
        return Vector3.Angle(forward, direction) <= config.MaxFireAngle;
    }

    /// <summary>
    /// The target the spell may hit nearest to a ray (a touch), within maxDistance of it.
    /// </summary>
    public Attackable GetBestAttackableNearRay(Ray ray, float maxDistance) {
        Attackable best = null;
        float bestDistance = float.PositiveInfinity;
        foreach (var candidate in OfTargetPlayers(The.Cells.GetAllUnits())) {
            if (!CanBeTargeted(candidate)) {
                continue;
            }
            float distance = MathUtils.DistanceToLine(ray, candidate.Position);
            if (distance <= maxDistance && (distance < bestDistance - 0.0001f
                || (Mathf.Abs(distance - bestDistance) <= 0.0001f && IsBetterTarget(candidate, best)))) {
                best = candidate;
                bestDistance = distance;
            }
        }
        return best;
    }

    /// <summary>
    /// Prefers the spell's prioritized category, then (for melee) the less crowded of two targets
    /// about as near, then the better target by distance and hit points.
    /// </summary>
    public bool DefaultIsBetterTarget(Attackable a, Attackable b) {
        if (b == null) {
            return true;
        }
        UnitCategory prioritized = config.PrioritizedCategory;
        if (prioritized != UnitCategory.None) {
            bool ap = a.HasCategory(prioritized);
            bool bp = b.HasCategory(prioritized);
            if (ap != bp) {
                return ap;
            }
        }
        if (config.SpellRange == SpellRange.Melee && caster != null) {
            // Melee attackers spread over the targets about as near to them.
            int aAttackers = a.CountAttackers(caster);
            int bAttackers = b.CountAttackers(caster);
            float nearer = Vector3.Distance(caster.Position, a.Position) - Vector3.Distance(caster.Position, b.Position);
            if (aAttackers != bAttackers && Mathf.Abs(nearer) < 1f) {
                return aAttackers < bAttackers;
            }
        }
        return CompareByDistanceAndHp(caster, player, a, b);
    }

    /// <summary>
    /// True when a is the better target: nearer to the caster (without one, further into the
    /// player's side); within half a unit of the same distance, the one with less HP.
    /// </summary>
    public static bool CompareByDistanceAndHp(Attackable caster, PlayerClass player, Attackable a, Attackable b) {
        float da, db;
        if (caster != null) {
            da = Vector3.Distance(caster.Position, a.Position);
            db = Vector3.Distance(caster.Position, b.Position);
        } else {
            // The player's side lies behind its walking direction.
            float direction = player != null ? Graph.GetDirection(player.DefaultDirection) : 1;
            da = a.Position.x * direction;
            db = b.Position.x * direction;
        }
        if (Mathf.Abs(da - db) > 0.5f) {
            return da < db;
        }
        return a.HP < b.HP;
    }

    #endregion

    #region popup

    protected List<KeyValuePair<string, string>> ToPopupBase(SpellLevelConfig currentConfig) {
        var result = new List<KeyValuePair<string, string>>();
        if (currentConfig.AttackRange > 0.0001f) {
            toList("AttackRange", currentConfig.AttackRange, result);
        }
        if (currentConfig.CastTime > 0.0001f) {
            toList("CastTime", currentConfig.CastTime, result);
        }
        if (currentConfig.CooldownDelay > 0.0001f) {
            toList("CooldownDelay", currentConfig.CooldownDelay, result);
        }
        return result;
    }

    protected static void toList(string paramName, float value, List<KeyValuePair<string, string>> result) {
        toList(paramName, value.ToString("0.##"), result);
    }

    protected static void toList(string paramName, string value, List<KeyValuePair<string, string>> result) {
        result.Add(new KeyValuePair<string, string>(Localization.Get(paramName), value));
    }

    #endregion
}
