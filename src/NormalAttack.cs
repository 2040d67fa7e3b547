/// <summary>
/// A unit's ordinary attack: it is cast at a target, strikes it after the cast time (with splash
/// when the config has it), then cools down. The damage it is about to do is predicted on the
/// target, so other units pick other targets.
/// </summary>
public class NormalAttack : AttackSpell {
    protected Monster monster;

    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator) {
        base.ManualStart(spellContainer, player, caster, animator);
        monster = caster != null ? caster.monster : null;
    }

    protected override bool UsePrediction {
        get { return config.UsePrediction && !config.DisablePrediction; }
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b) {
        return DefaultIsBetterTarget(a, b);
    }
}
