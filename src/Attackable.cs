using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The part of a unit or building that can be hit: hit points and energy, armour, buffs, unit
/// categories, damage predicted by attackers, invulnerability, the killer and the resources it
/// drops. Hits add up during a frame and are applied at its end (ApplyHit).
/// </summary>
public class Attackable : LivingCreature {
    internal UnitLevelConfig config;
    internal Monster monster;
    internal Building building;
    internal AbstractAI ai;
    internal Attackable killer;
    internal BuffContainer buffs = new BuffContainer();

    /// <summary>
    /// The object hit effects and bolts aim at, and the offset of the damage zone above it.
    /// </summary>
    public GameObject hitTarget;
    public Vector3 damageZoneOffset = new Vector3(0, 1, 0);

    internal bool isNetworkOwner;
    internal bool AutoHealEnabled;
    internal float AutoHealSpeed;

    private float hp;
    private float maxHp;
    private readonly mfloat energy = new mfloat(0, MMode.MultiplyAll);
    private float hitAccumulator;
    private float predictedDamage;
    private readonly List<Attackable> targetedBy = new List<Attackable>();
    private UnitCategory category;
    private bool invul;
    private float? armorOverride;
    private bool dead;
    private float lastHitTime = float.NegativeInfinity;
    private float lastEnergyUseTime = float.NegativeInfinity;

    public override bool IsNetworkOwner {
        get { return isNetworkOwner; }
        set { isNetworkOwner = value; }
    }

    public float HP {
        get { return hp; }
        set { hp = Mathf.Min(value, maxHp); }
    }

    public float MaxHP {
        get { return maxHp; }
        set { maxHp = value; }
    }

    public float HpPercent {
        get { return maxHp > 0.0001f ? Mathf.Clamp01(hp / maxHp) : 0; }
    }

    /// <summary>
    /// Hit points once the hits of this frame are applied.
    /// </summary>
    public float HpWithAccumulator {
        get { return hp - hitAccumulator; }
    }

    public mfloat Energy {
        get { return energy; }
    }

    public float EnergyPercent {
        get { return MaxEnergy > 0.0001f ? Mathf.Clamp01(energy.GetValue() / MaxEnergy) : 1; }
    }

    private float MaxEnergy {
        get { return config != null ? config.MaxEnergy : 0; }
    }

    public UnitCategory Category {
        get { return category; }
    }

    /// <summary>
    /// Units whose energy is their ammunition show it as bullets.
    /// </summary>
    public bool ShowBullets {
        get { return monster != null && monster.ShowBullets(); }
    }

    public static bool IsAlive(Attackable attackable) {
        return attackable != null && attackable.IsAlive();
    }

    public override bool IsAlive() {
        if (dead || hp <= 0) {
            return false;
        }
        if (monster != null && !monster.IsAlive()) {
            return false;
        }
        return building == null || building.IsAlive();
    }

    /// <summary>
    /// The hits of this frame bring it down: its monster or building dies on the next update.
    /// </summary>
    public bool IsAlmostDead() {
        return !invul && HpWithAccumulator <= 0.0001f;
    }

    public bool IsPredictedAlive() {
        return IsAlive() && GetPredictedHP() > 0.0001f;
    }

    public float GetPredictedHP() {
        return HpWithAccumulator - predictedDamage;
    }

    public float GetPredictedHPPercent() {
        return maxHp > 0.0001f ? Mathf.Clamp01(GetPredictedHP() / maxHp) : 0;
    }

    public bool IsHero() {
        return monster != null && monster.IsHero;
    }

    public bool IsCurrentPlayerHero() {
        return IsHero() && The.Players != null && player == The.Players.Local;
    }

    public override bool HasCategory(UnitCategory unitCategory) {
        return (category & unitCategory) == unitCategory;
    }

    public new void ManualAwake() {
        base.ManualAwake();
        healthBar = GetComponent<HealthBar>();
        monster = GetComponent<Monster>();
        building = GetComponent<Building>();
        buffs = new BuffContainer();
        killer = null;
        hp = 0;
        maxHp = 0;
        energy.SetBaseValue(0);
        hitAccumulator = 0;
        predictedDamage = 0;
        targetedBy.Clear();
        invul = false;
        armorOverride = null;
        dead = false;
        lastHitTime = float.NegativeInfinity;
        lastEnergyUseTime = float.NegativeInfinity;
        AutoHealEnabled = false;
    }

    /// <summary>
    /// isOwner: this peer runs the unit (always false outside network games).
    /// </summary>
    public void ManualStart(bool isOwner) {
        base.ManualStart();
        isNetworkOwner = isOwner;
        dead = false;
        if (hitTarget == null) {
            hitTarget = gameObject;
        }
        if (config != null) {
            category = config.Category;
            AutoHealSpeed = config.AutoHealSpeed;
            energy.SetBaseValue(Mathf.Min(config.InitialEnergy, config.MaxEnergy));
        }
        if (The.Cells != null) {
            The.Cells.Add(this);
        }
    }

    public void SetConfig(UnitLevelConfig newConfig) {
        float percent = HpPercent;
        config = newConfig;
        maxHp = newConfig.MaxHP;
        hp = maxHp * percent;
        AutoHealSpeed = newConfig.AutoHealSpeed;
        RestoreCategory();
    }

    public void SetPlayer(PlayerClass newPlayer) {
        player = newPlayer;
        if (healthBar != null && healthBar.attackable != null) {
            // Recolours the bar for the new side.
            healthBar.ManualStart();
        }
    }

    public void SetMaxHP(float value) {
        maxHp = value;
        hp = Mathf.Min(hp, maxHp);
    }

    /// <summary>
    /// Sets both the maximum and the current hit points, for scripted scenes.
    /// </summary>
    public void SetMaxHpCinematic(float value) {
        maxHp = value;
        hp = value;
    }

    public void AddHP(float value) {
        if (IsAlive()) {
            hp = Mathf.Min(maxHp, hp + value);
        }
    }

    public void SetEnergy(float value) {
        energy.SetBaseValue(Mathf.Max(0, value));
    }

    /// <summary>
    /// Spends energy (a spell's cast cost); false when there is not enough.
    /// </summary>
    internal bool ConsumeEnergy(float value) {
        float current = energy.GetValue();
        if (current + 0.0001f < value) {
            return false;
        }
        energy.SetBaseValue(Mathf.Max(0, current - value));
        lastEnergyUseTime = Time.time;
        return true;
    }

    public void AddBuff(Buff buff) {
        buffs.Add(buff);
    }

    /// <summary>
    /// Gives the unit an armour of its own instead of its config's (a campaign's enemy base).
    /// </summary>
    public void SetArmor(float armor) {
        armorOverride = armor;
    }

    public void SetInvul() {
        invul = true;
        category |= UnitCategory.Invul;
    }

    public void ClearInvul() {
        invul = false;
        category &= ~UnitCategory.Invul;
    }

    public void ChangeUnitCategory(UnitCategory from, UnitCategory to) {
        category = (category & ~from) | to;
    }

    public void RestoreCategory() {
        category = config != null ? config.Category : UnitCategory.None;
        if (invul) {
            category |= UnitCategory.Invul;
        }
    }

    public bool IsFlying() {
        return HasCategory(UnitCategory.Flying);
    }

    public void SetFlying() {
        ChangeUnitCategory(UnitCategory.Ground, UnitCategory.Flying);
    }

    /// <summary>
    /// A hit: armour takes its share of direct damage (effects with no visual, such as burning or
    /// poison, pass it): an armour of A lets 100 / (100 + A) through, so armour 25 takes a fifth
    /// and no armour value makes a unit immune; the unit's MinDamage always gets through. Buffs may
    /// change the rest, and the damage is applied at the end of the frame. damageSelfGraph is the
    /// side of the attacker.
    /// </summary>
    public void Hit(float hitpoints, DamageEffect damageEffect, Attackable hitter, PlayerClass damageSelfGraph = null) {
        if (invul || !IsAlive() || hitpoints <= 0) {
            return;
        }
        float damage = hitpoints;
        if (damageEffect != DamageEffect.None && config != null) {
            float armor = Mathf.Max(0, armorOverride ?? config.Armor);
            damage = hitpoints * 100 / (100 + armor);
            float minDamage = Mathf.Min(hitpoints, config.MinDamage);
            if (damage < minDamage) {
                damage = minDamage;
            }
        }
        damage = buffs.OnAttacked(damage);
        if (damage <= 0) {
            return;
        }
        if (hitter != null && hitter.buffs != null) {
            hitter.buffs.OnAttack();
        }

        bool wasAlive = HpWithAccumulator > 0.0001f;
        hitAccumulator += damage;
        lastHitTime = Time.time;
        if (wasAlive && HpWithAccumulator <= 0.0001f && hitter != null) {
            killer = hitter;
        }
        if (ai != null) {
            ai.OnHit(damage);
        }
        if (building != null && building.listener != null) {
            building.listener.OnHit(building.buildingKind, damage);
        }
    }

    public void HitWithConfig(SpellLevelConfig spellConfig, PlayerClass attacker) {
        Hit(spellConfig.GetDamage(this), spellConfig.DamageEffects, null, attacker);
    }

    /// <summary>
    /// Applies the hits of this frame and answers the damage taken.
    /// </summary>
    public float ApplyHit() {
        float damage = Mathf.Min(hitAccumulator, Mathf.Max(0, hp));
        hp -= hitAccumulator;
        hitAccumulator = 0;
        return damage;
    }

    public void PredictHit(float damage, Attackable attacker) {
        predictedDamage += damage;
    }

    public void UnpredictHit(float damage, Attackable attacker) {
        predictedDamage = Mathf.Max(0, predictedDamage - damage);
    }

    /// <summary>
    /// An attacker chose this unit as its target.
    /// </summary>
    public void PredictTarget(Attackable attacker) {
        targetedBy.Add(attacker);
    }

    public void UnpredictTarget(Attackable attacker) {
        targetedBy.Remove(attacker);
    }

    /// <summary>
    /// How many living attackers other than the given one have this unit as their target.
    /// </summary>
    internal int CountAttackers(Attackable except) {
        targetedBy.RemoveAll(a => a == null || !a.IsAlive());
        int count = 0;
        foreach (var attacker in targetedBy) {
            if (attacker != except) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The unit is out of the fight: it leaves the field registry and stops healing.
    /// </summary>
    public void Die() {
        dead = true;
        AutoHealEnabled = false;
        hitAccumulator = 0;
        predictedDamage = 0;
        targetedBy.Clear();
        if (The.Cells != null) {
            The.Cells.Remove(this);
        }
    }

    /// <summary>
    /// The killer's side earns the experience a kill of this monster is worth.
    /// </summary>
    internal void OnKill(Monster victim, bool giveExp) {
        lfloat reward;
        if (giveExp && ExpSetup.RewardForKillMonster.TryGetValue(victim.MonsterKind, out reward)) {
            GiveKillExperience(reward.GetIntValue(victim.level));
        }
    }

    internal void OnKill(Building victim) {
        lfloat reward;
        if (ExpSetup.RewardForKillBuilding.TryGetValue(victim.buildingKind, out reward)) {
            GiveKillExperience(reward.GetIntValue(victim.level));
        }
    }

    private void GiveKillExperience(int exp) {
        if (exp <= 0 || player == null || player.sessionPlayer == null || !player.UseCampaignProgress
            || The.Players == null || player != The.Players.Local) {
            return;
        }
        if (The.gameLogic != null && !The.gameLogic.ExpGainEnabled) {
            return;
        }
        if (Session.GameType == GameType.Campaign) {
            // Kills earn at most the mission's limit.
            lfloat limit;
            if (ExpSetup.ExpDropLimitPerMission.TryGetValue(Session.CurrentCampaignConfig.Campaign, out limit)) {
                int left = limit.GetIntValue(Session.GetCurrentLevelIndex()) - player.gameInfo.ExpForKillsWithoutBonusses;
                exp = Mathf.Min(exp, left);
            }
        }
        if (exp > 0) {
            player.sessionPlayer.AddExpUsingWisdom(exp, true);
        }
    }

    /// <summary>
    /// On death a unit may drop resources: for each resource, with its drop chance, a share of
    /// its buy cost plus a fixed amount.
    /// </summary>
    public void TryDropResources(GameResources buyCost) {
        if (config == null || config.DropChance == null || The.gameLogic == null || graphTraveler == null) {
            return;
        }
        foreach (var pair in config.DropChance) {
            if (Random.value >= pair.Value) {
                continue;
            }
            float percent, absolute;
            if (config.DropPercent == null || !config.DropPercent.TryGetValue(pair.Key, out percent)) {
                percent = 0;
            }
            if (config.DropAbsolute == null || !config.DropAbsolute.TryGetValue(pair.Key, out absolute)) {
                absolute = 0;
            }
            int cost = buyCost != null && buyCost.ContainsKey(pair.Key) ? buyCost[pair.Key] : 0;
            int amount = Mathf.RoundToInt(cost * percent + absolute);
            if (amount > 0) {
                // A pickup that cannot be made must not stop the death that drops it.
                try {
                    The.gameLogic.DropResource(pair.Key, amount, graphTraveler.graphPosition, 1);
                } catch (System.Exception exception) {
                    Debug.LogException(exception);
                }
            }
        }
    }

    /// <summary>
    /// Instantiates a resource effect on every peer, pinned to this unit for duration seconds.
    /// </summary>
    public Transform NetworkInstatiateAndPin(string resourcePath, float duration) {
        var prefab = Resources.Load(resourcePath, typeof(Transform)) as Transform;
        if (prefab == null) {
            Debug.LogError("No prefab " + resourcePath);
            return null;
        }
        Transform effect = NetworkLogic.NetworkInstantiate(prefab, transform.position, transform.rotation);
        effect.gameObject.SetActive(true);
        effect.parent = transform;
        AddRenderer(effect);
        Destroy(effect.gameObject, duration);
        return effect;
    }

    private new void Update() {
        base.Update();
        if (!IsAlive()) {
            return;
        }
        buffs.Update();
        if (config == null) {
            return;
        }
        // Hit points come back after AutoHealDelay without hits; energy after EnergyRegenDelay
        // without spending (slower when wounded, for units whose regeneration depends on HP).
        if (AutoHealEnabled && AutoHealSpeed > 0 && Time.time > lastHitTime + config.AutoHealDelay && hp < maxHp) {
            hp = Mathf.Min(maxHp, hp + AutoHealSpeed * Time.deltaTime);
        }
        float current = energy.GetValue();
        if (config.EnergyRegenSpeed > 0 && Time.time > lastEnergyUseTime + config.EnergyRegenDelay && current < config.MaxEnergy) {
            float speed = config.EnergyRegenSpeed * (config.EnergyRegenDependOnHp ? HpPercent : 1);
            energy.SetBaseValue(Mathf.Min(config.MaxEnergy, current + speed * Time.deltaTime));
        }
    }

    private void LateUpdate() {
        if (hitAccumulator <= 0) {
            return;
        }
        // Hits on a stack's monsters are applied together, so they show as one damage number. A monster
        // that left its group (RemoveMonster clears Group, not Stack) takes its own.
        if (monster != null && monster.Group != null && monster.Stack != null) {
            monster.Stack.ApplyHit();
        } else {
            ApplyHit();
        }
    }
}
