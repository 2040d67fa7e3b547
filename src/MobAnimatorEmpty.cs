/// <summary>
/// No-op animator: every setter and command is ignored, CurrentState is always 0, GetFloat always 0
/// and FitsFloat always false, so subclasses can override only the hooks they need.
/// </summary>
public class MobAnimatorEmpty : MobAnimator
{
	public MobAnimatorEmpty ()
	{
	}

    /// <summary>
    /// Текущее состояние анимации
    /// </summary>
    public override int CurrentState
    {
        get
        {
            // Always 0, whatever the animation is doing.
            return 0;
        }
    }

    /// <summary>
    /// Каст
    /// </summary>
	public override void Casting (SpellKind spell, bool isShooting)
	{
	}

    /// <summary>
    /// Выполняет атаку
    /// </summary>
	public override void Shooting (SpellKind spell, bool isShooting, Attackable target = null)
	{
	}

    /// <summary>
    /// Установка текущего заклинания
    /// </summary>
	public override void CurrentSpell (SpellKind spell)
	{
	}

    /// <summary>
    /// Тип бега
    /// </summary>
	public override void WalkType (SpellKind spell)
	{
	}

    /// <summary>
    /// На юните выполняется анимация заклинания
    /// </summary>
	public override void UnderEffect (SpellKind effect, bool isUnderEffect)
	{
	}

    /// <summary>
    /// See target
    /// </summary>
	public override bool SeeTarget {
        set
        {
            
        }
	}

    /// <summary>
    /// Ходьба
    /// </summary>
    public override bool Walking {
		set{}
	}

    /// <summary>
    /// Бег
    /// </summary>
    public override bool Running {
		set{}
	}

    /// <summary>
    /// Покой
    /// </summary>
    public override bool Idle {
		set {}
	}

    /// <summary>
    /// Смерть
    /// </summary>
    public override bool Death {
		set {}
	}

    /// <summary>
    /// Сброс
    /// </summary>
	public override void Reset ()
	{
	}

    /// <summary>
    /// Look at someone
    /// </summary>
    public override void AimAt(UnityEngine.Vector3? target)
    {
        
    }

    /// <summary>
    /// Fits float params
    /// </summary>
    public override bool FitsFloat(string paramName, float value)
    {
        // Always false, so a check against any threshold never passes for this animator.
        return false;
    }

    /// <summary>
    /// Get float param
    /// </summary>
    public override float GetFloat(string s)
    {
        
        // Always 0, so any "value above a limit" test against this animator never fires.
        return 0;
    }
}
