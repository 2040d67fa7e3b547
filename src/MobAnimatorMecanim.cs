using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable so that Unity can show and store it in the inspector.
/// </summary>
[System.Serializable]
public class RandomWeight
{
    public int weight;
    public float value;
    public string stringValue;
}

public class MobAnimatorMecanim : MobAnimatorNetwork
{
    /// <summary>
    /// Full-path hashes of layer 0 states, for comparison with CurrentState, which returns the
    /// layer 0 state's nameHash.
    /// </summary>
    public static int idleState = Animator.StringToHash("Base Layer.Idle");
    public static int walkState = Animator.StringToHash("Base Layer.Walk");
    public static int shootState = Animator.StringToHash("Base Layer.Shoot");
    public static int castingState = Animator.StringToHash("Base Layer.Casting");
    public static int aimState = Animator.StringToHash("Base Layer.Aim");
    public static int deathState = Animator.StringToHash("Base Layer.Death");
    public static int grenadeState = Animator.StringToHash("Base Layer.Grenade");
    public static int rapidShotState = Animator.StringToHash("Base Layer.RapidShot");
    /// <summary>
    /// A parameter hash, not a state hash; it is meant for GetFloat(int).
    /// </summary>
    public static int HitEvent = Animator.StringToHash("HitEvent");

    
    public RandomParam randomDeath;
    public RandomParam randomIdle;
    public RandomParam randomCast;

	private Animator anim;

    /// <summary>
    /// Event names received by ShotEvent and not yet taken by GetEvent; only the keys matter.
    /// </summary>
    private Dictionary<string, bool> events = new Dictionary<string, bool>();

    private Vector3? aimLocation;

    private float aimPercent;

    private float aimSpeed;

    void Start()
    {
        // Relies on Awake having already cached the Animator.
        anim.SetBool("Idle", true);

        // Each random set is initialised once before Update starts polling its updateTimer.
        randomDeath.Init();
        randomIdle.Init();
        randomCast.Init();
    }

    public override void ManualStart(Monster monster, Attackable attackable1, MobAnimator parent)
    {
        base.ManualStart(monster, attackable1, parent);

        // A second layer, when present, gets full weight; any further layers keep their weights.
        if (anim.layerCount > 1)
        {
            anim.SetLayerWeight(1, 1);
        }
    }

    /// <summary>
    /// Read only параметр - текущее состояние анимации
    /// </summary>
    public override int CurrentState
    {
        get
        {
            return anim.GetCurrentAnimatorStateInfo(0).nameHash;
        }
    }

    /// <summary>
    /// Тип бега
    /// </summary>

    public override void WalkType(SpellKind spell)
    {
        base.WalkType(spell);
        anim.SetInteger("WalkType", (int)spell);
    }

    /// <summary>
    /// Видит цель
    /// </summary>
    public override bool SeeTarget
    {
        set
        {
            // Each setter calls the base first so the network base can forward the change, then
            // sets the matching Animator parameter.
            base.SeeTarget = value;
            anim.SetBool("See enemy", value);
        }
    }

    /// <summary>
    /// Ходьба
    /// </summary>
    public override bool Walking
    {
        set
        {
            base.Walking = value;
            anim.SetBool("Walking", value);
        }
    }

    /// <summary>
    /// Бег
    /// </summary>
    public override bool Running
    {
        set
        {
            base.Running = value;
            anim.SetBool("Running", value);
        }
    }

    /// <summary>
    /// Покой
    /// </summary>
    public override bool Idle
    {
        set
        {
            base.Idle = value;
            anim.SetBool("Idle", value);
        }
    }

    /// <summary>
    /// Смерть
    /// </summary>
    public override bool Death
    {
        set
        {
            base.Death = value;
            // A death variant is drawn only when death begins, and it is written before the Death
            // bool so the transition sees the new value.
            if (randomDeath != null && randomDeath.type != RandomType.None && value)
            {
                var value1 = randomDeath.GetValue();
                anim.SetFloat(randomDeath.paramName, value1);
            }
            anim.SetBool("Death", value);
        }
    }

    /// <summary>
    /// На юните действует анимация эффекта 
    /// </summary>
    public override void UnderEffect(SpellKind effect, bool isUnderEffect)
    {
        base.UnderEffect(effect, isUnderEffect);
        anim.SetBool("UnderEffect", isUnderEffect);
        anim.SetInteger("EffectType", (int)effect);
    }

    /// <summary>
    /// Каст
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        base.Casting(spell, isShooting);
        // The cast variant is redrawn at every cast start, not only when its timer ends in Update.
        if (randomCast != null && randomCast.type != RandomType.None && isShooting)
        {
            anim.SetFloat(randomCast.paramName, randomCast.GetValue());
        }

        // The Casting bool follows isShooting. ShootingType changes only when a cast starts, so
        // ending a cast keeps the last type.
        anim.SetBool("Casting", isShooting);

        if (isShooting)
        {
            anim.SetInteger("ShootingType", (int)spell);
        }
    }

    /// <summary>
    /// Установка типа атаки
    /// </summary>
    public override void Shooting(SpellKind spell, bool isShooting, Attackable target)
    {
        base.Shooting(spell, isShooting, target);

        anim.SetBool("Shooting", isShooting);

        if (isShooting)
        {
            anim.SetInteger("ShootingType", (int)spell);
        }
    }

    /// <summary>
    /// Установка параметра текущего заклинания
    /// </summary>
    public override void CurrentSpell(SpellKind spell)
    {
        base.CurrentSpell(spell);
        anim.SetInteger("ShootingType", (int)spell);
    }

    public override bool IsFading()
    {
        // Reports only transitions on layer 0.
        return anim.IsInTransition(0);
    }
    
    void Awake()
    {
		anim = GetComponent<Animator>();
    }

    public override void AimAt(Vector3? target)
    {
        aimLocation = target;

        // AimAt(null) keeps the current aimSpeed, so aiming progress continues.
        if (aimLocation.HasValue)
        {
            aimSpeed = 0.2f;
        }

        base.AimAt(target);
    }

    void Update()
    {
        if (aimSpeed > 0.01f)
        {
            // At aimSpeed 0.2 the percentage grows by 0.2 per second and reaches its clamp of 1
            // after about 5 seconds.
            aimPercent += Time.deltaTime * aimSpeed;
            if (aimPercent > 1)
                aimPercent = 1;
        }

        if (randomIdle != null && randomIdle.type != RandomType.None && randomIdle.updateTimer.IsEnded())
        {
            var value = randomIdle.GetValue();
            anim.SetFloat(randomIdle.paramName, value);
            // A fresh Timer(interval) schedules the next draw. For example, with interval 3 a new
            // idle value is drawn each time that timer ends.
            randomIdle.updateTimer = new Timer(randomIdle.interval);
        }

        if (randomCast != null && randomCast.type != RandomType.None && randomCast.updateTimer.IsEnded())
        {
            anim.SetFloat(randomCast.paramName, randomCast.GetValue());
            randomCast.updateTimer = new Timer(randomCast.interval);
        }    

        // The death variant is also redrawn here while the mob is alive, not only in the Death
        // setter.
        if (randomDeath != null && randomDeath.type != RandomType.None && randomDeath.updateTimer.IsEnded())
        {
            anim.SetFloat(randomDeath.paramName, randomDeath.GetValue());
            randomDeath.updateTimer = new Timer(randomDeath.interval);
        }
    }

    public override float GetFloat(int hash)
    {
        return anim.GetFloat(hash);
    }

    public override float GetFloat(string s)
    {
        
        // An empty name throws, naming this object, so an effect that reads this animator with an
        // unset parameter name fails loudly here.
        if (s == string.Empty)
        {
            throw new System.Exception("param is empty at " + name);
        }

        return anim.GetFloat(s);
    }

    /// <summary>
    /// Fits float params
    /// </summary>
    public override bool FitsFloat(string paramName, float value)
    {
        // Example: FitsFloat("Speed", 0.5) is true when Speed is 0.5 or more.
        return GetFloat(paramName) >= value;
    }

    public override void Reset()
    {
        // Ранний хак. Знинать не стоит. НЕ ЛОМАТЬ ИНАЧЕ ВСЕ РАЗОЙДЕТСЯ!!
        Shooting(SpellKind.None, false, null);
        // The calls go through the overrides, so shooting, walk type, see target, effect and
        // casting are also sent to other clients when this side owns the object.
        Idle = true;
        WalkType(SpellKind.None);
        SeeTarget = false;
        Walking = false;
        Running = false;
        UnderEffect(SpellKind.None, false);
        Casting(SpellKind.None, false);
        // Shooting and Casting with false leave ShootingType alone, so it is zeroed explicitly
        // here.
        anim.SetInteger("ShootingType", 0);

        ManualReset();

        // A dead mob is brought straight back to Idle on every layer, without waiting for a
        // transition out of death.
        if (anim.GetBool("Death"))
        {
            anim.SetBool("Death", false);
            for (int i = 0; i < anim.layerCount; i++)
            {
                anim.Play("Idle", i, 10);
            }
        }

        if (this.monster != null)
        {
            // FinishReset comes last, after the Animator and ManualReset have run.
            this.monster.FinishReset();
        }
    }

    public override bool GetEvent(string eventName)
    {
        // Each pending event is consumed: GetEvent returns true once per ShotEvent and then false
        // until the event fires again.
        if (events.ContainsKey(eventName))
        {
            events.Remove(eventName);
            return true;
        }

        return false;
    }

    public void ShotEvent(string param)
    {
        // A repeat of an event that has not been consumed yet merges into the pending one.
        if (!events.ContainsKey(param))
        {
            events.Add(param, true);
        }
    }
}
