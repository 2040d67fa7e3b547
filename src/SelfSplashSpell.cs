/// <summary>
/// Attack spell whose effect is always centred on the caster's position instead of the given target
/// position.
/// </summary>
class SelfSplashSpell : AttackSpell
{
    public override bool RequiresCaster { get { return true; } }

    protected internal override void Effect(UnityEngine.Vector3 casterPosition, UnityEngine.Vector3 targetPosition, Attackable theTarget)
    {
        base.Effect(casterPosition, caster.Position, theTarget);
    }
}
