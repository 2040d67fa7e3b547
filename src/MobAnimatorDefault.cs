/*
 * Drives a legacy Animation component from the generic animator calls, using clip sets from the
 * monster's prefab config. ManualStart must store the monster before Casting, Shooting, Walking,
 * Idle or Death start a clip. Casting and Shooting prefer a random clip from the spell's own cast
 * or attack list and otherwise fall back to the monster's sets. Walking picks the sprint or run
 * set from the flag that Running stores. CurrentState is always 0, several parameters are ignored,
 * and Reset only reports a finished reset to the monster.
 */
using UnityEngine;

class MobAnimatorDefault : MobAnimator
{
    /// <summary>
    /// Set in ManualStart. Only Reset checks it for null; the clip setters use it directly.
    /// </summary>
    private Monster monster;
    /// <summary>
    /// Last value given to Running; Walking reads it to choose the sprint clip or the run clip.
    /// </summary>
    private bool running;

    public MobAnimatorDefault()
    {
        
    }

    /// <summary>
    /// Read only параметр - текущее состояние анимации
    /// </summary>
    public override int CurrentState
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// (внутренняя) (virtual) каст
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        // Only the start of a cast plays anything; Casting(spell, false) leaves the current clip
        // running.
        if (isShooting)
        {
            var prefab = PrefabLibrary.GetSpellPrefabConfig(spell, true);

            //может прикастовать кастомную анимацию
            if (prefab.CastAnimations.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so with 3 clips the
                // index is 0, 1 or 2.
                GetComponent<Animation>().Play(prefab.CastAnimations[UnityEngine.Random.Range(0, prefab.CastAnimations.Count)]);
            }
            else
            {
                this.monster.InternalPrefabConfig.CastAnimation.Play(x =>
                {
                    // Stop rewinds and halts all clips, so when x is already playing, the 0.1 s
                    // cross-fade starts it from the beginning instead of continuing it.
                    if (GetComponent<Animation>().IsPlaying(x))
                    {
                        GetComponent<Animation>().Stop();
                    }

                    GetComponent<Animation>().CrossFade(x, 0.1f);
                });
            }
        }
    }

    /// <summary>
    /// (внутренняя) (virtual) атака
    /// </summary>
    public override void Shooting(SpellKind spell, bool isShooting, Attackable target)
    {
        if (isShooting)
        {
            var prefab = PrefabLibrary.GetSpellPrefabConfig(spell, true);

            //может прикастовать кастомную анимацию
            if (prefab.AttackAnimations.Count > 0)
            {
                // The custom attack clip replaces the current one at once with no cross-fade.
                GetComponent<Animation>().Play(prefab.AttackAnimations[UnityEngine.Random.Range(0, prefab.AttackAnimations.Count)]);
            }
            else
            {
                this.monster.InternalPrefabConfig.FightAnimation.Play(x =>
                {
                    // Same restart rule as for casting, but the fight clip is switched with Play
                    // instead of a cross-fade.
                    if (GetComponent<Animation>().IsPlaying(x))
                    {
                        GetComponent<Animation>().Stop();
                    }

                    GetComponent<Animation>().Play(x);
                });
            }
        }
    }

    /// <summary>
    /// Установка параметра текущего заклинания
    /// </summary>
    public override void CurrentSpell(SpellKind spell)
    {
        
    }

    public override void WalkType(SpellKind spell)
    {
    }

    /// <summary>
    /// На юните действует заклинание
    /// </summary>
    public override void UnderEffect(SpellKind effect, bool isUnderEffect)
    {
        
    }

    /// <summary>
    /// Параметр - видит цель
    /// </summary>
    public override bool SeeTarget
    {
        set
        {
            
        }
    }

    /// <summary>
    /// Параметр - ходьба
    /// </summary>
    public override bool Walking
    {
        set
        {
            // Walking(false) does nothing, so another setter such as Idle must replace the walk
            // clip.
            if (value)
            {
                if (running)
                {
                    this.monster.InternalPrefabConfig.SprintAnimation.Play(x =>
                    {
                        // The IsPlaying check keeps repeated Walking(true) calls from restarting
                        // the cross-fade on every call.
                        if (!GetComponent<Animation>().IsPlaying(x))
                        {
                            GetComponent<Animation>().CrossFade(x, 0.1f);
                        }
                    });
                }
                else
                {
                    this.monster.InternalPrefabConfig.RunAnimation.Play(x =>
                    {
                        if (!GetComponent<Animation>().IsPlaying(x))
                        {
                            GetComponent<Animation>().CrossFade(x, 0.1f);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Параметр - бег
    /// </summary>
    public override bool Running
    {
        set
        {
            running = value;

            // Running(true) also calls Walking(true), so the sprint clip starts at once.
            // Running(false) only clears the flag, and the run clip appears on the next
            // Walking(true).
            if (running)
            {
                Walking = true;
            }
        }
    }

    /// <summary>
    /// Параметр - покой
    /// </summary>
    public override bool Idle
    {
        set
        {
            if (value)
            {
                this.monster.InternalPrefabConfig.IdleAnimation.Play(x =>
                {
                    if (!GetComponent<Animation>().IsPlaying(x))
                    {
                        // CrossFade without a length uses the Animation component's default fade
                        // of 0.3 s.
                        GetComponent<Animation>().CrossFade(x);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Смерть
    /// </summary>
    public override bool Death
    {
        set
        {
            // Death(false) does nothing; leaving the death pose is up to the next clip or to
            // Reset.
            if (value)
            {
                this.monster.InternalPrefabConfig.DieAnimation.Play(x=> GetComponent<Animation>().CrossFade(x));
            }
        }
    }

    /// <summary>
    /// Сброс анимации
    /// </summary>
    public override void Reset()
    {
        // Before ManualStart the monster is null, and Reset does nothing.
        if (this.monster != null)
        {
            this.monster.FinishReset();
        }
    }

    public override void ManualStart(Monster monster, Attackable attackable, MobAnimator parent)
    {
        base.ManualStart(monster, attackable, parent);
        this.monster = monster;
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
        // This animator has no float parameters, so no parameter ever fits.
        return false;
    }
}
