/*
 * Spawns a separate lightning-ball monster for the spell's player instead of hitting targets
 * directly, and describes that ball's own shot spell in popups. Effect adds the ball at a level
 * raised by Special1 and places it just ahead of the caster, or ahead of the target when there is
 * no living caster. It also sets the ball to be removed after EffectDuration. The ball dies as
 * soon as its graph traveler stops. Victim estimates and popup figures are read from the ball
 * monster's BallLightningShot spell config, which is found by scanning that monster's spell list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BallLightning : AttackSpell {
    public float DelayBeforeDestroy;
    
    public override bool WantsTarget { get { return false; } }

    public override bool RequiresCaster { get { return false; } }

    public override bool CanBeTargeted(Attackable victim) { return player.IsEnemy(victim.player) && FitCategory(victim); }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        // Special1 is truncated to a whole level bonus; e.g. config.Level 3 with Special1 2.7
        // spawns a level-5 ball.
        int level = (int)config.Special1;

        var m = The.gameLogic.AddMonster(player, MonsterKind.LightningBall, null, false, config.Level + level);
        // The stop handler is attached before the ball is placed, so any stop after spawning ends
        // the ball.
        m.graphTraveler.OnStop = OnBallStop;
        m.graphTraveler.SetGraphPosition(GetSpawnPosition(theTarget));
        m.RemoveMonsterIn(config.EffectDuration, DelayBeforeDestroy);
    }

    private GraphPosition GetSpawnPosition(Attackable theTarget) {
        // A living caster spawns the ball 0.1 along its player's default direction; otherwise the
        // ball appears AttackRange2 ahead of the target, along the target player's direction.
        return caster != null && caster.IsAlive() ? caster.graphTraveler.graph.GetShiftedPosition(
            caster.graphTraveler.graphPosition, caster.player.DefaultDirection, 0.1f) : 
            theTarget.graphTraveler.graph.GetShiftedPosition(theTarget.graphTraveler.graphPosition, 
                theTarget.player.DefaultDirection, config.AttackRange2);
    }

    private bool OnBallStop(GraphTraveler obj) {
        obj.monster.Die();
        return true;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b) { return DefaultIsBetterTarget(a, b); }

    public override List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        return CalculateWalkDistanceVictims(casterPosition, MonsterKind.LightningBall, 
            SpellKind.BallLightningShot, 1.5f);
    }

    public override KeyValuePair<string, string> GetPopupParam(SpellParamKind spellParamKind, float value) {
        MonsterConfig monsterConfig = MonstersSetup.GetMonsterConfig(MonsterKind.LightningBall);
        SpellConfig shotConfig = null;
        foreach (SpellConfig spellConfig in monsterConfig.SpellConfig) {
            if (spellConfig.SpellKind == SpellKind.BallLightningShot) {
                shotConfig = spellConfig;
                break;
            }
        }
        switch (spellParamKind) {
            case SpellParamKind.Special1:
                // The popup value counts added levels: value 2 compares the shot's damage at level
                // 3 with level 1, giving the extra damage per hit.
                float diff = shotConfig.MakeLevel(Mathf.FloorToInt(value + 1)).AttackDamage -
                shotConfig.MakeLevel(1).AttackDamage;
                return new KeyValuePair<string, string>("AttackDamage", Utils.NormSigned(diff));
            default:
                throw new NotImplementedException("Not supported param " + spellParamKind + " in spell " + spellKind);
        }
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind) {
        List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

        SpellConfig shotConfig = null;
        foreach (SpellConfig spellConfig in MonstersSetup.GetMonsterConfig(MonsterKind.LightningBall).SpellConfig) {
            if (spellConfig.SpellKind == SpellKind.BallLightningShot) {
                shotConfig = spellConfig;
                break;
            }
        }
        // The shot is levelled to the spell's own level, without the Special1 bonus used in
        // Effect.
        SpellLevelConfig shotLevelConfig = shotConfig.MakeLevel(currentConfig.Level);

        // Shown as hits times damage; e.g. EffectDuration 10, CooldownDelay 2 and damage 15 give
        // "5x15".
        toList("AttackDamage", 
            string.Format("{0:0}x{1}", currentConfig.EffectDuration / shotLevelConfig.CooldownDelay, shotLevelConfig.AttackDamage), pairs);
        toList("Duration", currentConfig.EffectDuration, pairs);
        toList("AttackRange", shotLevelConfig.AttackRange, pairs);
        pairs.AddRange(ToPopupBase(currentConfig));
        return pairs;
    }
}
