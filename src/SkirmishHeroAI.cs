/*
 * Drives a computer-controlled hero in skirmish by giving each supported spell kind its own
 * coroutine, which keeps estimating a target, a damage-based cost, an importance and a place to
 * walk, stored in dictionaries keyed by the spell. ManualAwake must run before ManualStart, which
 * creates those dictionaries and then starts the central AI coroutine through RunAI. Every scaled
 * tenth of a second that loop registers newly available spells, updates a smoothed guess of how
 * long the hero will live, and ranks the spells that want to cast. It grants permission to at most
 * one affordable spell and moves the hero either toward the best candidate's place or target or,
 * when the hero is judged dying, away to safety. Most spell coroutines cast only while their
 * allowedCast entry is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

class SkirmishHeroAI : AbstractAI
{
  /// <summary>
  /// Seconds assumed left to live when nothing suggests otherwise; heroWillDieIn is reset to this
  /// whenever the hero's HP rose since the previous AI tick.
  /// </summary>
  private const float MaxDieTime = 60f;
  
  /// <summary>
  /// NormalizeImportance subtracts this many cost points for each second of running needed to bring
  /// a target into attack range, e.g. a 4 s run removes 200.
  /// </summary>
  private const float DecreaseCostPerRunSecond = 50f;

  /// <summary>
  /// Seconds between movement decisions while the hero isn't dying.
  /// </summary>
  private const float ChangeMoveDirectionDelay = 1f;

  /// <summary>
  /// Attack range passed to GetSafePlace while dying, and the distance from the own spawn that
  /// GetSafePlace's dying checks compare against.
  /// </summary>
  private const int SafeDistanceOnDying = 30;

  /// <summary>
  /// Importance below this fails IsAllowedImportance, and it also restarts the threshold decay in
  /// AttackBase.
  /// </summary>
  private const float DefaultMinImportance = 0.0001f;
  
  /// <summary>
  /// Earthquake needs importance of at least 33 instead of the default threshold.
  /// </summary>
  private readonly Dictionary<SpellKind, float> OverrideMinImportance = new Dictionary<SpellKind, float>() {{SpellKind.Earthquake, 33f}};

  /// <summary>
  /// Least estimated damaged cost AttackBase needs before casting; Follow, and SmokeGrenade while
  /// dying, also use this value as their importance.
  /// </summary>
  private const float DefaultMinCost = 100f;

  private readonly Dictionary<SpellKind, float> OverrideMinCost = new Dictionary<SpellKind, float>()
  {
    { SpellKind.FlameThrower, 250f },
    { SpellKind.CallTheBomb, 1000f }
  };

  /// <summary>
  /// Subtracted from the shot count needed to kill in IsCollectingEnergy; read from SkirmishSetup
  /// in ManualStart.
  /// </summary>
  private int defaultAttackNeedeShotCalcError;
  
  /// <summary>
  /// Coroutine factory per spell kind, filled in ManualStart; a kind is listed here but only runs
  /// once a spell of that kind is available.
  /// </summary>
  private Dictionary<SpellKind, Func<Spell, IEnumerator>> skills;

  /// <summary>
  /// Written by CheckAllowedSpells, which leaves at most one entry true, and cleared by the AI loop
  /// while disabled.
  /// </summary>
  private Dictionary<Spell, bool> allowedCast;

  /// <summary>
  /// Set by each spell's own coroutine to say the spell currently wants to cast; only these spells
  /// are ranked by CheckAllowedSpells.
  /// </summary>
  private Dictionary<Spell, bool> actualCast;

  /// <summary>
  /// Ranking key for CheckAllowedSpells, highest first; the coroutines overwrite it continuously.
  /// </summary>
  private Dictionary<Spell, float> importance;
  
  /// <summary>
  /// Latest damaged-cost estimate, which AttackBase compares against its minimum cost.
  /// </summary>
  private Dictionary<Spell, float> cost;

  /// <summary>
  /// Target chosen by the spell's coroutine; the AI loop walks toward it when it is out of range.
  /// </summary>
  private Dictionary<Spell, Attackable> targets;

  /// <summary>
  /// Enemy that JetPack wants to reach while flying; cleared on landing.
  /// </summary>
  private Dictionary<Spell, Attackable> walkTargets;

  /// <summary>
  /// Position the spell wants the hero to stand at; null means no preference.
  /// </summary>
  private Dictionary<Spell, GraphPosition?> walkPlace;

  /// <summary>
  /// Spell kinds already being monitored, so each kind's coroutine starts only once.
  /// </summary>
  private HashSet<SpellKind> addedSpells;

  /// <summary>
  /// Smoothed estimate, in seconds, of when the hero will die, updated each AI tick.
  /// </summary>
  private float heroWillDieIn = MaxDieTime;
  
  /// <summary>
  /// IsHeroDying keeps its cached answer until this timer ends, so a change of verdict holds for
  /// one second.
  /// </summary>
  private Timer dying;
  private bool dyingCache;

  private Timer lastMoveTimer = new Timer();

  /// <summary>
  /// Latches true the first time IsHeroDuelRaw fails, after which IsHeroDuelOnce stays false.
  /// </summary>
  private bool duelEnded;

  /// <summary>
  /// Level 1 attack range of the enemy race's default attack, used as the standoff distance from an
  /// enemy hero.
  /// </summary>
  private float enemyHeroRange;

  /// <summary>
  /// Refreshed each AI tick: true while no enemy non-hero monster is within 15 units.
  /// </summary>
  private bool heroDuel;

  /// <summary>
  /// Roughly one frame at 30 fps; unlike the delays below, it isn't scaled by
  /// QualityDetection.DelayScale.
  /// </summary>
  private readonly WaitForSeconds DelayFrame = new WaitForSeconds(0.0333333351f);

  private readonly WaitForSeconds Delay01 = new WaitForSeconds(QualityDetection.DelayScale * 0.1f);

  private readonly WaitForSeconds Delay05 = new WaitForSeconds(QualityDetection.DelayScale * 0.5f);

  private readonly WaitForSeconds Delay2 = new WaitForSeconds(QualityDetection.DelayScale * 2);

  public override AiType GetAI()
  {
    return AiType.SkirmishHeroAI;
  }

  public override void ManualAwake()
  {
    // Resets all per-hero state; the dictionaries created here must exist before ManualStart
    // registers skills and StartSpellMonitoring fills them.
    base.ManualAwake();
    this.defaultAttackNeedeShotCalcError = 0;
    this.skills = new Dictionary<SpellKind, Func<Spell, IEnumerator>>();
    this.allowedCast = new Dictionary<Spell, bool>();
    this.actualCast = new Dictionary<Spell, bool>();
    this.importance = new Dictionary<Spell, float>();
    this.cost = new Dictionary<Spell, float>();
    this.targets = new Dictionary<Spell, Attackable>();
    this.walkTargets = new Dictionary<Spell, Attackable>();
    this.walkPlace = new Dictionary<Spell, GraphPosition?>();
    this.addedSpells = new HashSet<SpellKind>();
    this.heroWillDieIn = MaxDieTime;
    this.dying = new Timer();
    this.dyingCache = false;
    this.duelEnded = false;
    this.enemyHeroRange = 0;
    this.heroDuel = false;
  }

  private IEnumerator SteamShot(Spell spell)
  {
    // Keeps walkPlace for this spell updated in parallel, so the AI loop can position the hero
    // while this loop shoots.
    StartCoroutine(CheckSafePlace(spell));

    // The search also runs whenever there is no target, so the first pass searches regardless of
    // this timer.
    Timer lastSearch = new Timer(0);
    while (true)
    {
      yield return DelayFrame;
      if (!Monster.IsAlive(monster))
      {
        continue;
      }

      // "Hold" priority
      importance[spell] = 0.0002f;
      // Importance stays at 0.0002, just above DefaultMinImportance, so the spell passes the
      // threshold but ranks below almost every other candidate; this loop casts without reading
      // allowedCast.
      actualCast[spell] = true;

      // Re-searches at most every 0.1 s, or at once when the target is lost.
      if (lastSearch.IsEnded() || targets[spell] == null)
      {
        monster.CurrentTarget = targets[spell] = SearchTargetForDefaultAttack(spell);
        lastSearch = new Timer(0.1f);
      }

      // Fires only when the target is within range and vision and facing allows; otherwise it
      // turns the hero toward the target.
      if (targets[spell] != null && IsInRange(spell, targets[spell]) && enabled)
      {
        if (spell.IsInAngle(targets[spell].transform))
        {
          spell.Cast(targets[spell]);
        }
        else
        {
          attackable.monster.StartLookAtTarget(targets[spell]);
        }
      }
    }
  }

  /// <summary>
  /// Alternates two phases: charging, which tracks a target and waits while IsCollectingEnergy says
  /// to save energy, and firing, which shoots every frame until the target is lost, leaves range or
  /// can't be paid for.
  /// </summary>
  private IEnumerator EnergySavingAttack(Spell spell)
  {
    var heroSpell = spell as HeroDefaultSpell;
    StartCoroutine(CheckSafePlace(spell));

    bool inRange = false;
    Timer lastSearch = new Timer(0);
    // Single reusable slot through which the current target and its damage are passed to
    // GetDamagedCost.
    var victims = new List<KeyValuePair<Attackable, float>>{
      new KeyValuePair<Attackable, float>(null, 0)
    };
    while (true)
    {
      while (!Monster.IsAlive(monster))
      {
        yield return Delay01;
      }

      do
      {
        if (lastSearch.IsEnded())
        {
          monster.CurrentTarget = targets[spell] = SearchTargetForDefaultAttack(spell);
          lastSearch = new Timer(0.25f);
        }

        if (targets[spell] != null)
        {
          victims[0] = new KeyValuePair<Attackable, float>(
            targets[spell],
                    spell.GetDamage(targets[spell]));
          
          // Importance is the damaged cost per normalized resource spent, with no distance
          // penalty, unlike NormalizeImportance.
          importance[spell] = GetDamagedCost(victims, true) / NormResource(spell.CastCost);
          actualCast[spell] = true;

          if (!inRange)
          {
            // The first time the target comes into range and vision the charging loop is left at
            // once, without waiting for energy; after that inRange stays true, so the loop waits
            // only on IsCollectingEnergy.
            inRange = spell.IsInRangeAndVision(targets[spell], 1f);
            if (inRange)
            {
              break;
            }
          }
        } else
        {
          // Losing the target clears inRange, so the next target must be approached before
          // charging can end on range alone.
          inRange = false;
          actualCast[spell] = false;
        }

        // Charging continues while the hero is alive and either energy is being saved for the
        // target or the target isn't yet in range.
        yield return DelayFrame;
      } while (Monster.IsAlive(monster) && (IsCollectingEnergy(heroSpell, targets[spell]) || !inRange));

      while (Monster.IsAlive(monster))
      {
        if (lastSearch.IsEnded())
        {
          monster.CurrentTarget = targets[spell] = SearchTargetForDefaultAttack(spell);
          lastSearch = new Timer(0.25f);
        }

        if (targets[spell] == null)
        {
          // Waits one frame, then drops back to the charging phase to look for a new target.
          yield return DelayFrame;
          break;
        }

        victims[0] = new KeyValuePair<Attackable, float>(
          targets[spell],
                  spell.GetDamage(targets[spell]));

        importance[spell] = GetDamagedCost(victims, true) / NormResource(spell.CastCost);

        // Re-ranks permissions every frame here, since importance changes this often while firing,
        // rather than only on the AI loop's tick.
        CheckAllowedSpells();

        // Out of range or unaffordable ends firing; the outer loop returns to charging.
        if (!spell.IsInRange(targets[spell]) || !spell.player.Fits((Dictionary<ResourceType, int>)spell.CastCost, spell.caster))
        {
          break;
        }

        if (allowedCast[spell])
        {
          if (targets[spell] != null && enabled)
          {
            // Refreshes inRange so the next charging phase knows whether the target was still
            // reachable.
            inRange = spell.IsInRangeAndVision(targets[spell], 1f);
            if (spell.IsInAngle(targets[spell].transform))
            {
              spell.Cast(targets[spell]);
            }
            else
            {
              attackable.monster.StartLookAtTarget(targets[spell]);
            }
          } else
          {
            inRange = false;
          }
        }


        yield return DelayFrame;
      }
    }
  }

  /// <summary>
  /// Converts a damaged cost into importance per normalized resource and charges for running: e.g.
  /// cost 300, cast cost 100, a target 10 units beyond attack range at speed 5 gives a 2 s run,
  /// penalty 100 and importance (300-100)/100 = 2. If the run would take longer than heroWillDieIn,
  /// it returns negative infinity, which never passes IsAllowedImportance.
  /// </summary>
  float NormalizeImportance(Spell spell, float getDamagedCost, GameResources castCost, Attackable attackable1)
  {
    var costInResource = NormResource(castCost);
    var rawImportance = getDamagedCost / costInResource;
    if (attackable1 != null)
    {
      var dist = Vector3.Distance(monster.graphTraveler.WorldPosition, attackable1.Position) - spell.config.AttackRange;
      if (dist > 0)
      {
        var runTime = dist / monster.graphTraveler.Speed.GetValue();
        if (runTime > heroWillDieIn)
        {
          return float.NegativeInfinity;
        }
        var penalty = runTime * DecreaseCostPerRunSecond;
        rawImportance = (getDamagedCost - penalty) / costInResource;
      }
    }
    return rawImportance;
  }

  /// <summary>
  /// Recomputes this spell's walk place every scaled half second for as long as the component runs.
  /// </summary>
  IEnumerator CheckSafePlace(Spell spell)
  {
    for (; ; )
    {
      walkPlace[spell] = GetSafePlace(spell.config.AttackRange);
      yield return Delay05;
    }
  }

  /// <summary>
  /// Picks where the hero should stand. The spell place is just outside the nearest enemy threat,
  /// or beside an ally; the move place keeps the hero about its own attack range from the nearest
  /// enemy. While dying, it may return the main building's position or the hero's own position.
  /// Returns null when the hero already stands between the two distances.
  /// </summary>
  GraphPosition? GetSafePlace(float attackRange)
  {
    // Shrinks the range by a 0.5 margin, not below zero.
    attackRange = Mathf.Max(0, attackRange - 0.5f);
    var minDistanceSpell = float.PositiveInfinity;
    GraphPosition? bestPlaceToSpell = null;
    var minDistanceMove = float.PositiveInfinity;
    GraphPosition? bestPlaceToMove = null;
    // The foreach variable shadows the field attackable; inside the loop it is the enemy, and
    // distanceFromBase is the enemy's distance from its own spawn.
    foreach (var attackable in The.Cells
      .GetEnemies(attackable.player))
    {
      var distanceFromBase = Vector3.Distance(attackable.Position, attackable.player.DefaultSpawn.position);

      if (attackable.monster == null || attackable.HasCategory(UnitCategory.Invul))
      {
        continue;
      }
      var monsterConfig = MonstersSetup.GetMonsterConfig(attackable.monster.MonsterKind);

      // The enemy's longest spell reach at its current level, less 0.5, stays 0 when it has no
      // spells.
      var spellOverReachDistance = 0f;
      var spellConfigCount = monsterConfig.SpellConfig.Count;
      if (spellConfigCount > 0)
      {
        var maxReach = float.NegativeInfinity;
        foreach (var spellConfig in monsterConfig.SpellConfig)
        {
          var reach = spellConfig.AttackRange.GetValue(attackable.monster.level);
          if (reach > maxReach)
          {
            maxReach = reach;
          }
        }
        spellOverReachDistance = maxReach - 0.5f;
      }
      
      // Standoff from an enemy is the larger of its horizontal speed plus a third of our range and
      // its half width plus its reach; for heroes, enemyHeroRange replaces it.
      var attackableHeroStandDistance = Mathf.Max(
        Mathf.Abs(attackable.graphTraveler.GetVelocityX()) + attackRange / 3f,
        monsterConfig.UnitConfig.HalfWidth + spellOverReachDistance);
      if (attackable.IsHero())
      {
        attackableHeroStandDistance = enemyHeroRange;
      }

      // To spell
      var place = distanceFromBase - attackableHeroStandDistance;
      // The smallest value marks the enemy whose threat lies closest to its own base; the spell
      // place is set the standoff distance from that enemy along its default direction.
      if (place < minDistanceSpell)
      {
        // During a hero duel, an enemy hero already inside our range is not used as the spell
        // anchor.
        if (!attackable.IsHero() || !heroDuel || Vector3.Distance(attackable.Position, this.attackable.Position) > attackRange)
        {
          minDistanceSpell = place;
          bestPlaceToSpell = GetGraphPosition(
            attackable.graphTraveler.graphPosition,
            attackable.player.DefaultDirection,
            distanceFromBase - place);
        }
      }

      // To not get shot by this hero
      float attackReachDistance;
      // When dueling a hero that outranges us, the move place closes in to at most 1.5 units
      // instead of keeping our full range.
      if (attackable.IsHero() && heroDuel && enemyHeroRange > attackRange)
      {
        attackReachDistance = Mathf.Min(attackRange, 1.5f);
      }
      else
      {
        attackReachDistance = attackRange;
      }
      var placeToMove = distanceFromBase - attackReachDistance;
      if (placeToMove < minDistanceMove)
      {
        minDistanceMove = placeToMove;
        bestPlaceToMove = GetGraphPosition(
          attackable.graphTraveler.graphPosition,
          attackable.player.DefaultDirection,
          attackReachDistance);
      }
    }

    if (!bestPlaceToSpell.HasValue)
    {
      // To spawn
      foreach (var attackable in The.Cells
        .GetEnemies(attackable.player))
      {
        // Only runs when no monster gave a spell place; enemy attackables without a monster then
        // set the move place at our attack range.
        var distanceFromBase = Vector3.Distance(attackable.Position, attackable.player.DefaultSpawn.position);
        if (attackable.monster == null)
        {
          var place = distanceFromBase - attackRange;
          if (place < minDistanceMove)
          {
            minDistanceMove = place;
            bestPlaceToMove = GetGraphPosition(
              attackable.graphTraveler.graphPosition,
              attackable.player.DefaultDirection,
              attackRange);
          }
        }
      }
    }

    // To allies
    foreach (var unit in The.Cells.GetAllUnitsForPlayer(attackable.player))
    {
      // Allies other than the hero count from 0.75 units nearer the own spawn; each one that lies
      // beyond the current spell distance and short of the move distance becomes the new spell
      // place, so later allies must be farther than earlier accepted ones.
      if (unit.monster != null && unit != attackable)
      {
        var distanceFromBase = Vector3.Distance(unit.Position, attackable.player.DefaultSpawn.position);
        // Consider distance between two points
        distanceFromBase -= 0.75f;
        if (distanceFromBase > minDistanceSpell && distanceFromBase < minDistanceMove)
        {
          minDistanceSpell = distanceFromBase;
          bestPlaceToSpell = unit.graphTraveler.graphPosition;
        }
      }
    }

    var distanceFromHero = GetDistance(this.attackable.graphTraveler.graphPosition);

    // Spell distance beyond move distance forms a band: a hero short of the band moves to the move
    // place, beyond it moves to the spell place, and inside it gets null and stays.
    if (minDistanceSpell > minDistanceMove)
    {
      if (distanceFromHero < minDistanceMove)
      {
        return bestPlaceToMove;
      }
      else if (distanceFromHero > minDistanceSpell)
      {
        return bestPlaceToSpell;
      }
      else
      {
        return null;
      }
    }

    // A dying hero more than 30 units from its spawn retreats to its main building, if one exists.
    if (IsHeroDying() && distanceFromHero > SafeDistanceOnDying && attackable.player.Main != null)
    {
      return attackable.player.Main.graphTraveler.graphPosition;
    }

    // A dying hero within 30 units of spawn, with no move threat within 30, holds its current
    // position.
    if (IsHeroDying() && minDistanceMove > SafeDistanceOnDying && distanceFromHero < SafeDistanceOnDying && minDistanceSpell < SafeDistanceOnDying)
    {
      return this.attackable.graphTraveler.graphPosition;
    }

    return bestPlaceToMove;
  }

  /// <summary>
  /// On the hero's own graph the position is shifted along edges in the given direction; otherwise
  /// the nearest graph point left or right of the target in world space is used, with the distance
  /// reduced by how much higher the target is (e.g. 2 units higher with range 5 gives 3). The out
  /// flag from the shift is discarded.
  /// </summary>
  GraphPosition GetGraphPosition(GraphPosition graphPosition, GraphDirection defaultDirection, float currentAttackRange) {
    if (attackable.graphTraveler.graph.Own(graphPosition.Edge))
    {
      bool aggressive;

      return attackable.graphTraveler.graph.GetShiftedPosition(
          graphPosition,
          defaultDirection,
          currentAttackRange,
          null,
          false,
          null,
          out aggressive);
    }
    else
    {
      var otherPos = graphPosition.GetRealPosition();
      var ownPos = attackable.graphTraveler.graphPosition.GetRealPosition();

      var heightDiff = otherPos.y - ownPos.y;
      currentAttackRange = Math.Max(0, currentAttackRange - heightDiff);

      if (defaultDirection == GraphDirection.Left)
      {
        return attackable.graphTraveler.graph.GetNearestPosition(otherPos + currentAttackRange * Vector3.left, defaultDirection);
      }
      else
      {
        return attackable.graphTraveler.graph.GetNearestPosition(otherPos + currentAttackRange * Vector3.right, defaultDirection);
      }
    }
  }

  /// <summary>
  /// Straight-line distance from the hero player's spawn, not a path length along the graph.
  /// </summary>
  private float GetDistance(GraphPosition position)
  {
    return Vector3.Distance(position.GetRealPosition(), attackable.player.DefaultSpawn.position);
  }

  /// <summary>
  /// Accepts a message and does nothing with it.
  /// </summary>
  protected void Log(object s)
  {
  }

  /// <summary>
  /// Starts from the targetable enemy closest to our own spawn; if that is a building, prefers the
  /// nearest non-building in front aggro range. An out-of-range target is returned so the AI can
  /// walk to it; otherwise SearchTarget's pick wins unless both of its queries yield a building or
  /// nothing.
  /// </summary>
  public Attackable SearchTargetForDefaultAttack(Spell spell)
  {
    Attackable target = null;
    float minDistance = float.PositiveInfinity;
    foreach (var enemy in The.Cells.GetEnemies(monster.attackable.player))
    {
      var distance = Vector3.Distance(attackable.player.DefaultSpawn.transform.position, enemy.Position);
      if (spell.CanBeTargeted(enemy))
      {
        // The null test takes the first targetable enemy even before any distance comparison.
        if (target == null || minDistance > distance)
        {
          minDistance = distance;
          target = enemy;
        }
      }
    }

    if (target != null && target.building != null)
    {
      minDistance = float.PositiveInfinity;
      foreach (var enemy in The.Cells.GetEnemiesInRange(attackable, monster.config.UnitLevelConfig.AggroRangeFront))
      {
        var distance = Vector3.Distance(attackable.player.DefaultSpawn.position, enemy.Position);
        if (spell.CanBeTargeted(enemy) && enemy.building == null && minDistance > distance)
        {
          minDistance = distance;
          target = enemy;
        }
      }
    }

    // Returning an out-of-range target lets the AI loop move the hero toward it.
    if (target != null && !spell.IsInRange(target))
    {
      return target;
    }
    var nextTarget = SearchTarget(spell, true);
    if (nextTarget != null && nextTarget.building != null)
    {
      nextTarget = SearchTarget(spell, false);
      if (nextTarget == null || nextTarget.building != null)
      {
        if (target != null)
        {
          return target;
        }
      }
    }

    if (nextTarget != null)
    {
      return nextTarget;
    }
    return target;
  }

  /// <summary>
  /// Returns false, meaning fire now, when energy is full, when the affordable shots can kill the
  /// target, or when the hero is predicted to die before spending its energy. E.g. 60 energy at 20
  /// per shot gives 3 shots; a target needing 5 more doesn't qualify; with 1.5 s per shot and 2 s
  /// left to live, 1.33 shots ≤ 2 means fire; with 60 s left, 40 &gt; 2 means keep charging.
  /// </summary>
  private bool IsCollectingEnergy(HeroDefaultSpell spell, Attackable target)
  {
    if (spell.caster.EnergyPercent > 0.9999f)
    {
      return false;
    }

    // Seconds per shot: the longer of cooldown and global cooldown, plus cast time.
    var attackTime = Mathf.Max(spell.config.CooldownDelay, spell.config.GlobalCooldown) + spell.config.CastTime;
    var maxShots = (float)spell.caster.Energy / spell.CastCost[ResourceType.Energy];
    if (target != null)
    {
      // The configured calc error lowers the needed shot count, so a larger error makes firing
      // start sooner.
      var shots = spell.GetNeededShotCountToKill(target) - defaultAttackNeedeShotCalcError;
      if (shots <= maxShots)
      {
        return false;
      }
    }
    // An infinite heroWillDieIn is excluded, so this early-fire rule only applies with a finite
    // estimate.
    var shotCountForHpBatching = heroWillDieIn / attackTime;
    if (!float.IsInfinity(heroWillDieIn) && shotCountForHpBatching <= maxShots - 1)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Keeps cost, importance, target and actualCast updated for an attack spell. Targeted spells
  /// scan enemies in attack range every scaled half second; untargeted ones score the victims
  /// around the hero's own position.
  /// </summary>
  IEnumerator CalculateEstimation(AttackSpell spell)
  {
    var needTarget = spell.WantsTarget || spell.RequiresTouchInput != TouchInputKind.None;
    Attackable bestVictim = null;
    float maxCost = 0;
    if (needTarget)
    {
      for (; ; )
      {
        // A snapshot list, since the pass yields one frame per targetable victim and can span many
        // frames.
        var enemiesInRange = new List<Attackable>(The.Cells.GetEnemiesInRange(attackable, spell.config.AttackRange));
        foreach (var victim in enemiesInRange)
        {
          if (!Attackable.IsAlive(victim))
          {
            continue;
          }
          // The previous winner's old score holds until the scan reaches it again; then it is
          // dropped and rescored fresh, and if no winner exists every live victim starts from
          // zero.
          if (bestVictim == null || bestVictim == victim)
          {
            maxCost = 0;
            targets[spell] = bestVictim = null;
          }

          if (spell.CanBeTargeted(victim))
          {
            var victims = spell.GetVictims(attackable.Position, victim.Position, victim); 
            var putativeCost = GetDamagedCost(victims, false);
            if (maxCost < putativeCost)
            {
              bestVictim = victim;
              maxCost = putativeCost;
              targets[spell] = bestVictim;
              cost[spell] = maxCost;

              // Importance includes the running penalty toward this victim via
              // NormalizeImportance.
              importance[spell] = NormalizeImportance(spell, maxCost, spell.CastCost, victim);
            }

            yield return DelayFrame;
          }
        }

        // If no victim produced a positive cost, the spell stops asking to cast.
        actualCast[spell] = bestVictim != null;

        yield return Delay05;
      }
    }
    else
    {
      for (; ; )
      {
        // Untargeted spells always report wanting to cast; the cost thresholds in AttackBase and
        // CheckAllowedSpells decide.
        maxCost = GetDamagedCost(spell.GetVictims(attackable.Position, attackable.Position), false);
        cost[spell] = maxCost;
        importance[spell] = NormalizeImportance(spell, maxCost, spell.CastCost, null);

        actualCast[spell] = true;
        yield return Delay05;
      }
    }
  } 

  IEnumerator CalculateEstimationFlameThrowler(AttackSpell spell)
  {
    for (; ; )
    {
      // Cost is 100 per victim entry returned, regardless of damage; e.g. 3 victims give 300,
      // which passes the 250 FlameThrower minimum.
      float maxCost = spell.GetVictims(attackable.Position, attackable.Position).Count * 100;
      cost[spell] = maxCost;
      importance[spell] = NormalizeImportance(spell, maxCost, spell.CastCost, null);
      actualCast[spell] = true;
      yield return Delay05;
    }
  }

  /// <summary>
  /// Starts the estimator and the caster as separate coroutines sharing this spell's dictionary
  /// entries, then ends itself.
  /// </summary>
  IEnumerator Attack(Spell spell)
  {
    var attackSpell = spell as AttackSpell;
    StartCoroutine(CalculateEstimation(attackSpell));
    StartCoroutine(AttackBase(spell));
    yield break;
  }

  IEnumerator FlameThrower(Spell spell)
  {
    var attackSpell = spell as AttackSpell;
    StartCoroutine(CalculateEstimationFlameThrowler(attackSpell));
    StartCoroutine(AttackBase(spell));
    yield break;
  }

  /// <summary>
  /// Casts every scaled half second when permitted. The minimum cost falls by one per second for as
  /// long as importance has stayed above DefaultMinImportance: e.g. with minimum 100 and cost 70,
  /// casting is blocked at 20 s (70 &lt; 80) but allowed at 40 s (70 ≥ 60).
  /// </summary>
  IEnumerator AttackBase(Spell spell)
  {
    var grenadeSpell = spell as GrenadeSpell;
    float minCost;
    if (!OverrideMinCost.TryGetValue(spell.spellKind, out minCost))
    {
      minCost = DefaultMinCost;
    }

    var lastOkTime = Time.time;
    for (; ; )
    {
      yield return Delay05;
      if (!Monster.IsAlive(monster))
      {
        lastOkTime = Time.time;
        continue;
      }

      // Low importance or a dead hero restarts the decay, so the full minimum applies again.
      if (importance[spell] < DefaultMinImportance)
      {
        lastOkTime = Time.time;
      }

      var maxCost = cost[spell];
      if (maxCost < minCost - (Time.time - lastOkTime))
      {
        actualCast[spell] = false;
        continue;
      }
      var target = targets[spell];
      if (!allowedCast[spell])
      {
        continue;
      }
      // Spells that want a target skip the cast unless it is alive and in range and vision.
      if (spell.WantsTarget && !(Attackable.IsAlive(target) && IsInRange(spell, target)))
      {
        // target is dead
        continue;
      }
      // Grenades must aim successfully first; graph-position touch spells are given the target's
      // position instead.
      if (grenadeSpell != null)
      {
        if (!grenadeSpell.AimAt(target))
        {
          continue;
        }
      }
      else if (spell.RequiresTouchInput == TouchInputKind.GraphPosition && target != null)
      {
        spell.ProcessGraphTouchInput(target.graphTraveler.graphPosition);
      }

      // Disabling the component stops casts here, though estimation continues.
      if (enabled && spell.Cast(target))
      {
        OnCast(spell);
      }
    }
  }

  /// <summary>
  /// Resource cost in one number, with crystal weighted double: e.g. 50 wood, 25 crystal and 10
  /// energy give 110.
  /// </summary>
  float NormResource(GameResources cost)
  {
    return cost[ResourceType.Wood] + cost[ResourceType.Crystal] * 2 + cost[ResourceType.Energy];
  }

  /// <summary>
  /// Post-cast hook with no body; called after each successful cast.
  /// </summary>
  private void OnCast(Spell spell)
  {
    
  }

  /// <summary>
  /// Sums the value of damage done: +1 for enemies, -1 for friends, 0 otherwise. Monsters count buy
  /// cost × (damage fraction + 0.25 if predicted HP falls below zero): e.g. cost 100, MaxHP 200,
  /// damage 50 gives 25, or 50 on a kill. Heroes add a hero-cost term with a kill bonus of 2;
  /// buildings use their construction and upgrade cost.
  /// </summary>
  private float GetDamagedCost(List<KeyValuePair<Attackable, float>> victims, bool allowHeroAsVistim)
  {
    float damagedCost = 0;
    foreach (var victim in victims)
    {
      var victimAttackable = victim.Key;
      float sign = this.attackable.player.IsFriend(victimAttackable.player) ? -1 : (this.attackable.player.IsEnemy(victimAttackable.player) ? 1 : 0);
      // Damage is clamped between zero and MaxHP, so a fraction never exceeds 1.
      var cappedDamage = Mathf.Clamp(victim.Value, 0, victimAttackable.MaxHP);
      if (victimAttackable.monster != null)
      {
        float normCost = PlayerClass.NormResource(victimAttackable.monster.config.BuyCost);
        float bonus = 0;
        if (victimAttackable.GetPredictedHP() - cappedDamage < 0)
        {
          bonus = 0.25f;
        }
        damagedCost += sign * normCost * ((float)cappedDamage / victimAttackable.MaxHP + bonus);

        if (victimAttackable.IsHero())
        {
          // Outside campaign, or with the flag set, an enemy hero is scored at full weight; in
          // campaign with the flag clear, its hero term is cut to 1/30.
          if (!allowHeroAsVistim)
          {
            // Consider possible Team-Match: don't punish enemy hero in campaign
            if (Session.GameType == GameType.Campaign &&
                this.attackable.player.IsEnemy(victimAttackable.player))
            {
              sign /= 30;
            }
          }

          // Same kill test as above, so the hero term's bonus is 0 or 2.
          if (victimAttackable.GetPredictedHP() - cappedDamage < 0)
          {
            bonus = 2.0f;
          }
          damagedCost += sign * GetHeroCost(victimAttackable.monster) * ((float)cappedDamage / victimAttackable.MaxHP + bonus);
        }
      }
      if (victimAttackable.building != null)
      {
        // Construction cost plus the level 1 upgrade cost for each level above 1; defense towers
        // then count ten times, other buildings half.
        float normCost = PlayerClass.NormResource(victimAttackable.building.config.ConstructionCost) +
                         (victimAttackable.building.level - 1) * PlayerClass.NormResource(victimAttackable.building.config.UpgradeIngameCost.MakeLevel(1));
        if (victimAttackable.building.buildingRole == BuildingRole.DefenseTower)
        {
          normCost *= 10;
        }
        else
        {
          normCost /= 2;
        }
        float bonus = 0;
        if (victimAttackable.GetPredictedHP() - cappedDamage < 0)
        {
          bonus = 1.0f;
        }
        damagedCost += sign * normCost * ((float)cappedDamage / victimAttackable.MaxHP + bonus);
      }
    }
    return damagedCost;
  }

  /// <summary>
  /// A friendly hero is worth 1000 against 500 for an enemy, so with the negative sign damaging an
  /// ally's hero weighs twice as heavily.
  /// </summary>
  private int GetHeroCost(Monster monster)
  {
    if (attackable.player.IsEnemy(monster.attackable.player))
    {
      return 500;
    }
    return 1000;
  }

  /// <summary>
  /// On the ground it scores enemies near the hero and casts only when healthy; while flying it
  /// steers toward the nearest reachable enemy not already burning.
  /// </summary>
  private IEnumerator JetPack(Spell spell)
  {
    // Full flight distance, duration times speed; the ground search radius is a third of it, e.g.
    // 3 s at speed 4 gives 12 and a radius of 4.
    var distance = spell.config.Duration * spell.caster.graphTraveler.GetSpeed();
    for (; ; )
    {
      yield return DelayFrame;
      // Each cycle begins with the spell not wanting to cast until the ground phase re-scores it.
      actualCast[spell] = false;
      while (spell.caster != null && !spell.caster.IsFlying())
      {
        yield return Delay05;

        if (spell.caster == null)
        {
          break;
        }

        var victims = new List<KeyValuePair<Attackable, float>>();      
        // Each victim is scored with the config's fixed attack damage.
        foreach (var victim in The.Cells.GetEnemiesInRange(spell.caster, distance / 3))
        {
          if (!spell.CanBeTargeted(victim))
          {
            continue;
          }
          victims.Add(new KeyValuePair<Attackable, float>(victim, spell.config.AttackDamage));
        }

        var damagedCost = GetDamagedCost(victims, true);

        importance[spell] = damagedCost / NormResource(spell.CastCost);
        actualCast[spell] = true;
        // Takeoff needs the hero not dying, the component enabled and HP at 75% or more, besides
        // permission.
        if (!IsHeroDying() && enabled && attackable.HpPercent >= 0.75f)
        {
          if (allowedCast[spell] && spell.Cast())
          {
            OnCast(spell);
          }
        }
        else
        {
          actualCast[spell] = false;
        }
      }

      var t = new Timer(spell.config.Duration); 
      while (spell.caster != null && spell.caster.IsFlying())
      {
        yield return Delay05;

        if (spell.caster == null)
        {
          break;
        }
        // Reach shrinks as flight time runs out: remaining time on the timer times current speed.
        distance = t.Left() * spell.caster.graphTraveler.GetSpeed();
        float minDist = float.PositiveInfinity;
        Attackable bestVictim = null;
        foreach (var victim in The.Cells.GetEnemiesInRange(spell.caster, distance))
        {
          if (!spell.CanBeTargeted(victim))
          {
            continue;
          }
          // Already burning enemies are skipped, so the flight seeks fresh targets.
          if (victim.buffs.HasBuff(BuffType.Burning))
          {
            continue;
          }
          var dist = Vector3.Distance(spell.caster.Position, victim.Position);
          if (dist < minDist)
          {
            minDist = dist;
            bestVictim = victim;
          }
        }
        walkTargets[spell] = bestVictim;
      }
      walkTargets[spell] = null;
    }
  }

  /// <summary>
  /// Throws a smoke grenade onto a stable safe place, polling faster while dying and pausing 45 s
  /// after each successful throw.
  /// </summary>
  private IEnumerator SmokeGrenade(Spell spell)
  {
    var grenadeSpell = spell as SmokeGrenadeSpell;
    var lastSafePlace = Vector3.zero;
    for (; ; )
    {
      // This local shadows the dying Timer field.
      var dying = IsHeroDying();

      if (dying)
      {
        yield return Delay05;
      }
      else
      {
        yield return Delay2;
      }

      if (!Monster.IsAlive(monster))
      {
        continue;
      }
      // Dying gives importance 100; otherwise just under 0.002, above SteamShot's 0.0002.
      importance[spell] = dying ? DefaultMinCost : 0.002f - 0.00000001f;
      // Safe place uses twice the effect power as the attack range for GetSafePlace.
      walkPlace[spell] = GetSafePlace(grenadeSpell.config.EffectPower * 2);
      if (!enabled)
      {
        actualCast[spell] = false;
        continue;
      }
      if (!walkPlace[spell].HasValue)
      {
        actualCast[spell] = false;
        continue;
      }
      var safePlace = walkPlace[spell].Value.GetRealPosition();
      // Wants to cast only when the safe place moved less than the effect power since the previous
      // poll; on the first poll the comparison is against the world origin.
      actualCast[spell] = spell.CanCast(false) && Vector3.Distance(safePlace, lastSafePlace) < grenadeSpell.config.EffectPower;
      lastSafePlace = safePlace;
      var mainEnemyBase = monster.attackable.player.Enemy.Main;
      // When not dying, a safe place within effect power of the enemy main building is skipped.
      if (!dying &&
          actualCast[spell] && mainEnemyBase != null)
      {
        var distance = Vector3.Distance(safePlace, mainEnemyBase.attackable.Position);
        if (distance < grenadeSpell.config.EffectPower)
        {
          actualCast[spell] = false;
          continue;
        }
      }
      if (actualCast[spell] && allowedCast[spell])
      {
        grenadeSpell.AimAtRaw(safePlace, 1, false);
        if (spell.Cast())
        {
          OnCast(spell);
          yield return new WaitForSeconds(45f);
        }
      }
    }
  }


  /// <summary>
  /// Every scaled 2 s it asks to reload with importance 1000, but only while SteamShot exists, the
  /// hero is below 70% energy and no other spell holds permission.
  /// </summary>
  private IEnumerator SteamReload(Spell spell)
  {
    var steamShot = monster.SpellContainer.Get(SpellKind.SteamShot);
    for (; ; )
    {
      yield return Delay2;
      if (!Monster.IsAlive(monster))
      {
        continue;
      }
      importance[spell] = 1000f;
      actualCast[spell] = false;
      if (steamShot != null && enabled && spell.CanCast(false) && attackable.EnergyPercent < 0.7)
      {
        var free = true;
        // free ends false as soon as another spell is allowed and this spell can still cast.
        foreach (var otherSpell in allowedCast)
        {
          if (!otherSpell.Value)
            continue;
          if (ReferenceEquals(otherSpell.Key, spell))
            continue;
          if (!spell.CanCast(false))
            continue;
          free = false;
          break;
        }
        actualCast[spell] = free;
        if (actualCast[spell] && allowedCast[spell])
        {
          if (spell.Cast())
          {
            OnCast(spell);
          }
        }
      }
    }
  }

  /// <summary>
  /// Every scaled half second it asks to cast while the main building is within 15 units, no other
  /// spell is allowed and a targetable unit lies within the front or back ranges; after a cast it
  /// waits 45 s.
  /// </summary>
  private IEnumerator Follow(Spell spell)
  {
    for (; ; )
    {
      yield return Delay05;
      if (!Monster.IsAlive(monster))
      {
        continue;
      }
      importance[spell] = DefaultMinCost;
      actualCast[spell] = false;
      if (!enabled)
      {
        continue;
      }
      if (!spell.CanCast(false))
      {
        continue;
      }

      var main = attackable.player.Main;
      if (main == null)
      {
        continue;
      }
      var dist = Vector3.Distance(main.attackable.Position, attackable.Position);
      if (dist > 15f)
      {
        continue;
      }

      var free = true;
      foreach (var otherSpell in allowedCast)
      {
        if (!otherSpell.Value)
          continue;
        if (ReferenceEquals(otherSpell.Key, spell))
          continue;
        if (!spell.CanCast(false))
          continue;
        free = false;
        break;
      }

      if (!free)
      {
        continue;
      }

      bool anyTarget = false;
      foreach (var victim in The.Cells.GetAttackablesInRangeFrontBack(attackable.player.player, attackable, spell.config.AttackRange, spell.config.AttackRange2))
      {
        if (!spell.CanBeTargeted(victim))
        {
          continue;
        }
        anyTarget = true;
        break;
      }
      actualCast[spell] = anyTarget;

      if (actualCast[spell] && allowedCast[spell])
      {
        if (spell.Cast())
        {
          OnCast(spell);
          yield return new WaitForSeconds(45f);
        }
      }
    }
  }

  /// <summary>
  /// Range check with a vision tolerance of 1, shared by SteamShot and AttackBase.
  /// </summary>
  private bool IsInRange(Spell spell, Attackable target)
  {
    return spell.IsInRangeAndVision(target, 1f);
  }
  
  /// <summary>
  /// Dictionary.Add throws on duplicate keys, so this must run once per ManualAwake.
  /// </summary>
  public override void ManualStart(bool isIdle)
  {
    base.ManualStart(isIdle);
    // Kinds mapped to Attack share the generic estimator; Lightning and AlienShot use the
    // energy-saving loop.
    skills.Add(SpellKind.SteamReload, SteamReload);
    skills.Add(SpellKind.SteamShot, SteamShot);
    skills.Add(SpellKind.JetPack, JetPack);
    skills.Add(SpellKind.Grenade, Attack);
    skills.Add(SpellKind.SmokeGrenade, SmokeGrenade);
    skills.Add(SpellKind.FlameThrower, FlameThrower);
    skills.Add(SpellKind.Follow, Follow);
    skills.Add(SpellKind.CallTheBomb, Attack);
    skills.Add(SpellKind.Lightning, EnergySavingAttack);
    skills.Add(SpellKind.ChainLightning, Attack);
    skills.Add(SpellKind.BallLightning, Attack);
    skills.Add(SpellKind.Tornado, Attack);
    skills.Add(SpellKind.Blizzard, Attack);
    skills.Add(SpellKind.VolcanoEruption, Attack);
    skills.Add(SpellKind.Earthquake, Attack);
    skills.Add(SpellKind.AlienShot, EnergySavingAttack);

    if (attackable.player.Enemy != null)
    {
      var spellKinds = TiersSetup.GetSpells(attackable.player.Enemy.Race, 1);
      foreach (var spellKind in spellKinds)
      {
        var config = SpellsSetup.GetSpellConfig(spellKind);
        if (config.DefaultAttack)
        {
          // If several tier 1 spells are default attacks, the last one listed sets the range.
          enemyHeroRange = config.AttackRange.GetValue(1);
        }
      }
    }

    this.defaultAttackNeedeShotCalcError = SkirmishSetup.DefaultAttackNeedeShotCalcError.GetIntValue(1);
    RunAI();
  }

  /// <summary>
  /// AiRunning prevents a second AI coroutine.
  /// </summary>
  public override void RunAI()
  {
    if (AiRunning) return;
    AiRunning = true;
    // Started by name, so renaming AI breaks this call.
    StartCoroutine("AI");
  }

  /// <summary>
  /// Within 10 units of the main building the hero is never dying, and the cache is left untouched.
  /// Otherwise a verdict is recomputed only after the one-second hold ends. Dying needs the opening
  /// duel to be over and either under 2 s predicted life or under 25% predicted HP; once dying, it
  /// persists while predicted HP is under 50% and energy under 75%.
  /// </summary>
  private bool IsHeroDying()
  {
    if (attackable.player.Main != null &&
        Vector3.Distance(attackable.Position, attackable.player.Main.transform.position) < 10)
    {
      return false;
    }
    if (!this.dying.IsEnded())
    {
      return dyingCache;
    }
    var currentlyDying = !IsHeroDuelOnce() && (heroWillDieIn < 2 || attackable.GetPredictedHPPercent() < 0.25f);
    if (dyingCache && !currentlyDying && attackable.GetPredictedHPPercent() < 0.5f && attackable.EnergyPercent < 0.75f)
    {
      currentlyDying = true;
    }
    if (currentlyDying != dyingCache)
    {
      dyingCache = currentlyDying;
      // Each change of verdict restarts the one-second hold.
      dying = new Timer(1.0f);
    }

    return dyingCache;
  }

  /// <summary>
  /// True only during the opening phase with no enemy non-hero monster near; the first failure
  /// latches it false.
  /// </summary>
  private bool IsHeroDuelOnce()
  {
    if (duelEnded)
    {
      return false;
    }

    if (!IsHeroDuelRaw())
    {
      duelEnded = true;
      return false;
    }

    return true;
  }

  /// <summary>
  /// Also true when no enemies at all are within 15 units.
  /// </summary>
  private bool IsHeroDuelRaw()
  {
    foreach (var enemy in The.Cells.GetEnemiesInRange(attackable, 15f))
    {
      if (attackable.player.IsEnemy(enemy.player) &&
        enemy.monster != null &&
        !enemy.IsHero())
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Seeds every per-spell entry with neutral values before the coroutine starts, since the
  /// coroutine and CheckAllowedSpells read them with the indexer.
  /// </summary>
  private void StartSpellMonitoring(Spell spell, KeyValuePair<SpellKind, Func<Spell, IEnumerator>> skill)
  {
    addedSpells.Add(skill.Key);
    allowedCast.Add(spell, false);
    actualCast.Add(spell, false);
    importance.Add(spell, 0);
    cost.Add(spell, 0);
    targets.Add(spell, null);
    walkTargets.Add(spell, null);
    walkPlace.Add(spell, null);
    StartCoroutine(skill.Value(spell));
  }

  private IEnumerator AI()
  {
    yield return null;

    // Monitoring of added spells

    foreach (var skill in skills)
    {
      // Registers spells already in the container; later ones are picked up inside the loop.
      if (!addedSpells.Contains(skill.Key))
      {
        var spell = SpellContainer.Get(skill.Key);
        if (spell != null)
        {
          StartSpellMonitoring(spell, skill);
        }
      }
    }

    var lastCheckTime = Time.time;
    var lastCheckHeroHp = attackable.HpPercent;

    while (IsAlive())
    {
      // Monitoring of possible spells

      yield return Delay01;

      if (!Enabled())
      {
        // Iterates over a copy so values can be changed during the loop; revoking permission stops
        // most casters while input is blocked.
        foreach (var spell in new Dictionary<Spell, bool>(allowedCast))
        {
          allowedCast[spell.Key] = false;
        }
        continue;
      }

      heroDuel = IsHeroDuelRaw();

      foreach (var skill in skills)
      {
        // Newly unlocked spells start monitoring once their tier is researched, after
        // PreResearchSpell is called.
        if (!addedSpells.Contains(skill.Key) && attackable.player.IsUnlocked(skill.Key, attackable.player.Race))
        {
          var tierNum = TiersSetup.GetSpellTier(attackable.player.Race, skill.Key);
          if (attackable.player.IsTierResearched(tierNum))
          {
            attackable.player.PreResearchSpell(skill.Key);
            var spell = SpellContainer.Get(skill.Key);
            if (spell != null)
            {
              StartSpellMonitoring(spell, skill);
            }
          }
        }
      }

      // Update hero prediction

      if (lastCheckHeroHp < attackable.HpPercent)
      {
        // HP went up, so the death estimate resets to MaxDieTime.
        heroWillDieIn = MaxDieTime;
      }
      else
      {
        // Rate of predicted HP loss per second since the last tick, e.g. from 80% to 70% in 0.1 s
        // gives 100%/s and 0.7 s to death; halving toward it from 60 yields 30.35. With no loss,
        // the estimate grows 5% per tick.
        var hpDrop = (lastCheckHeroHp - attackable.GetPredictedHPPercent()) / (Time.time - lastCheckTime);
        var timeTillDeath = attackable.GetPredictedHPPercent() / hpDrop;
        if (float.IsInfinity(timeTillDeath))
        {
          timeTillDeath = heroWillDieIn * 1.1f;
        }
        heroWillDieIn = Mathf.Lerp(heroWillDieIn, timeTillDeath, 0.5f);
      }
      lastCheckHeroHp = attackable.HpPercent;
      lastCheckTime = Time.time;

      // Walk if it is necessary
      var allowed = CheckAllowedSpells();
      // A dying hero retreats to the safe place for range 30, else the main building, else any
      // spawn position on its hero graph.
      if (IsHeroDying())
      {
        var pos = GetSafePlace(SafeDistanceOnDying);
        if (pos != null)
        {
          monster.StartMove(pos.Value);
        } else if (attackable.player.Main != null)
        {
          monster.StartMove(attackable.player.Main.graphTraveler.graphPosition);
        } else
        {
          monster.StartMove(attackable.player.HeroGraph.Spawn.GetAnyGraphPosition());
        }
      }
      else if (lastMoveTimer.IsEnded())
      {
        // At most once per second, the highest-ranked candidate with a walk place, walk target or
        // castable target decides movement; a target already in range stops the hero instead.
        lastMoveTimer = new Timer(ChangeMoveDirectionDelay);
        foreach (var spell in allowed)
        {
          if (walkPlace[spell].HasValue)
          {
            monster.StartMove(walkPlace[spell].Value);
            break;
          } else if (walkTargets[spell] != null)
          {
            var pos = walkTargets[spell].graphTraveler.graphPosition;
            monster.StartMove(pos);
            break;
          } else if (targets[spell] != null && spell.CanCast(false))
          {
            var pos = targets[spell].graphTraveler.graphPosition;
            if (!spell.IsInRange(targets[spell], 0, 1))
            {
              monster.StartMove(pos);
            }
            else
            {
              monster.StopMove();
            }
            break;
          }
        }
      }

      // Auto spells
      foreach (var spell in SpellContainer.allSpells)
      {
        // Every non-default automatic spell is cast each tick, independent of the permission
        // system.
        if (spell == SpellContainer.DefaultSpell)
        {
          continue;
        }
        if (!spell.config.Automatic)
        {
          continue;
        }
        spell.Cast(null, true, true);
      }

    }
  }

  /// <summary>
  /// Ranks the spells that want to cast by importance, clears all permissions, then grants one to
  /// the first candidate that is researched, castable apart from cost, above its importance
  /// threshold and affordable. Wood and crystal of each candidate reached are reserved: e.g. A
  /// unaffordable with 100 wood then B allowed with 50 wood reserves 150, and later candidates are
  /// neither reserved nor allowed.
  /// </summary>
  private List<Spell> CheckAllowedSpells()
  {
    var list = new List<Spell>();

    foreach (var spell in importance.Keys)
    {
      if (actualCast[spell])
      {
        list.Add(spell);
      }
    }

    // Descending order: y is compared against x.
    list.Sort((x, y) =>
    {
      return importance[y].CompareTo(importance[x]);
    });

    foreach (var spell in importance)
    {
      allowedCast[spell.Key] = false;
    }

    var reservedWood = 0;
    var reservedCrystal = 0;
    
    foreach (var spell in list)
    {
      reservedWood += spell.CastCost[ResourceType.Wood];
      reservedCrystal += spell.CastCost[ResourceType.Crystal];
      attackable.player.AllowSkirmishSpell(spell.spellKind);
      // AllowSkirmishSpell runs for each candidate reached, even ones that fail these checks.
      if (actualCast[spell] && attackable.player.IsSpellResearched(spell.spellKind) && spell.CanCastIgnoringMoneyCheck() && IsAllowedImportance(spell, importance[spell]))
      {
        allowedCast[spell] = attackable.player.Fits((Dictionary<ResourceType, int>)spell.CastCost, null);
        if (allowedCast[spell])
        {
          break;
        }
      }
    }

    if (reservedWood > 0 || reservedCrystal > 0)
    {
      attackable.player.ReserveForSkirmishSpells(new GameResources(reservedWood, reservedCrystal));
    }

    // Returns the full ranked candidate list, which the AI loop uses for movement.
    return list;
  }

  /// <summary>
  /// Negative infinity from NormalizeImportance fails both branches.
  /// </summary>
  private bool IsAllowedImportance(Spell spell, float importance)
  {
    float minImportance;
    if (OverrideMinImportance.TryGetValue(spell.spellKind, out minImportance))
    {
      return importance >= minImportance;
    }
    else
    {
      return importance >= DefaultMinImportance;
    }
  }

  /// <summary>
  /// The AI acts for any non-local player; for the local player, only while input isn't blocked or
  /// cinematic skirmish AI is enabled.
  /// </summary>
  private bool Enabled()
  {
    return !ReferenceEquals(attackable.player, The.Players.Local) || !UI.InputIsBlocked() || The.gameLogic.SkirmishAiInCinematicEnabled;
  }

}
