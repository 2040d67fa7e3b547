/*
 * Aims a grenade throw by searching for the lowest launch speed that reaches a chosen point,
 * storing that velocity as throwDirection, and showing an aim marker plus a fading dotted
 * trajectory while aiming. Aim comes from graph touch input, from a default point in front of the
 * caster on activation, or from AimAt, which leads a moving target. GetVelocity, GetTime and
 * TargetPoint feed the base grenade logic. ClearAim runs before the throw and on cancel, hiding
 * the markers and stopping the per-frame re-aim in Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class GrenadeSpell : AbstractGrenadeSpell
{
    public Transform AimPointPrefab;
    public Transform TraectoryPointPrefab;
	
    private Transform aimPoint;
    internal Vector3 throwDirection;
    private Transform[] traectoryPoints;
    private Vector3 lastDeltaPoint;
    private Vector3 targetPoint;
    private Vector3 aimPointOffset;
    private GraphPosition? lastAimPoint;

    protected virtual float MaxPower { get { return 9.0f; } }

	public override bool RequiresCaster { get { return true; } }

	public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator) {
		base.ManualStart(spellContainer, player, caster, animator );
        if (TraectoryPointPrefab != null)
        {
            // Twenty trajectory markers are created once, hidden, and only toggled active later.
            traectoryPoints = new Transform[20];
            for (int i = traectoryPoints.Length - 1; i >= 0; i--)
            {
                traectoryPoints[i] = (Transform)Instantiate(TraectoryPointPrefab);
                traectoryPoints[i].gameObject.SetActive(false);
            }
        }
        // The default aim offset is AttackRange along x in the player's default facing; for
        // example, range 5 facing left gives (-5, 0).
        lastDeltaPoint = new Vector3(config.AttackRange * (player.DefaultDirection == GraphDirection.Right ? 1 : -1), 0f);
	}

    private bool UseTouch()
    {
        // Touch aiming is used unless the spell is set to fire on the touch-began phase.
        return config.RequiredTouchPhase != TouchPhase.Began;
    }

    public override TouchInputKind RequiresTouchInput
    {
        get
        {
            return UseTouch() ? TouchInputKind.GraphPosition : TouchInputKind.None;
        }
    }

    protected override void StartThrowing()
    {
        if (grenadeTransform != null)
        {
            grenadeTransform.transform.parent = rightHand;
            grenadeTransform.transform.localPosition = Vector3.zero;
        }
    }

    protected override IEnumerator WaitBeforeCooldown()
    {
        yield return StartCoroutine(WaitForAnimationFloat("ShotEvent", 0.1f));
    }

    protected override IEnumerator WaitAfterCooldown()
    {
        yield break;
    }

    protected override Vector3 GetVelocity()
    {
        return throwDirection;
    }

    protected override float GetTime(Vector3 velocity, Vector3 targetPosition)
    {
        // The result is the time to the apex plus the drop time from apex height, corrected for
        // launch height above the caster and the caster-target height gap. For vy = 4 and gravity
        // -9.81, the apex comes after about 0.41 s at about 0.82 above launch.
        float timeGoUp = -velocity.y / Physics.gravity.y;
        float height = -Physics.gravity.y / 2 * timeGoUp * timeGoUp;
        float deltaYPosition = caster.Position.y - targetPosition.y;
        float yPositionDropTime = MathUtils.GetDropTime(height + LaunchPoint.y - caster.transform.position.y + caster.graphTraveler.offset.y + deltaYPosition);
        float time = timeGoUp + yPositionDropTime;
        return time;
    }

    protected override IEnumerator SpellAction(Attackable target)
    {
        yield return StartCoroutine(GrenadeSpellAction(target));
    }

    protected IEnumerator GrenadeSpellAction(Attackable target)
    {
        // Markers go away and touch re-aiming stops before the throw starts.
        ClearAim();
        if (UseTouch())
        {
            // A negative product means the throw points against the caster's facing on x, so the
            // caster turns first.
            if (GetVelocity().x * caster.graphTraveler.graphPosition.GetRealDirection().x < 0)
            {
                caster.monster.Turn(Graph.GetInversed(caster.graphTraveler.graphPosition.GetDirection()));
            }
        }
        yield return StartCoroutine(AbstractGrenadeSpellAction(target));
    }

    protected override void OnLaunch()
    {
        base.OnLaunch();
        if (grenadeTransform != null)
        {
            grenadeTransform.transform.parent = weaponSlot;
            grenadeTransform.transform.localPosition = Vector3.zero;
            grenadeTransform.transform.localRotation = Quaternion.identity;
        }
    }

	public override void Activated() {
		lastDeltaPoint = new Vector3(config.AttackRange * (player.DefaultDirection == GraphDirection.Right ? 1 : -1), 0f);
        if (aimPoint == null)
        {
            // An initial aim is set only when no marker exists yet.
            AimAtWorld(caster.Position + lastDeltaPoint);
        }
        base.Activated();
	}

    public override bool ProcessGraphTouchInput(GraphPosition position)
    {
        lastAimPoint = position;
        return AimAtWorld(lastAimPoint.Value.GetRealPosition());
    }

    /// <summary>
    /// Bisects launch speed between 0 and MaxPower, keeping the upper bound at a speed AimAtRaw can
    /// reach, so it ends near the smallest workable speed. If even MaxPower fails, only minPower
    /// moves, the final check returns null and no aim state changes.
    /// </summary>
    private bool AimAtWorld(Vector3 point)
    {
        float minPower = 0;
        float maxPower = MaxPower;
        while (maxPower - minPower > 0.0001f)
        {
            float powerMid = (minPower + maxPower) / 2.0f;
            if (AimAtRaw(point, powerMid, false) != null)
            {
                maxPower = powerMid;
            }
            else
            {
                minPower = powerMid;
            }
        }
        Vector3? critVelocity = AimAtRaw(point, maxPower, false);
        if (critVelocity != null)
        {
            targetPoint = point;
            // Keeps the current offset, so a later Activated that still has a marker does not
            // overwrite the aim.
            lastDeltaPoint = point - caster.Position;
            throwDirection = critVelocity.Value;
            if (aimPoint == null)
            {
                // The first successful aim creates the marker and shows the trajectory dots.
                aimPoint = Instantiate(AimPointPrefab, point, Quaternion.identity) as Transform;
                if (traectoryPoints != null)
                {
                    for (int i = 0; i < traectoryPoints.Length; i++)
                    {
                        traectoryPoints[i].gameObject.SetActive(true);
                    }
                }
            }
            aimPoint.transform.position = point;
            // The marker's offset from the caster is kept, so Update can carry it along as the
            // caster moves.
            aimPointOffset = aimPoint.transform.position - caster.Position;
            return true;
        }
        return false;
    }

    void Update()
    {
        // While touch aiming is active, the velocity is recomputed every frame from the stored
        // graph position against the current LaunchPoint.
        if (lastAimPoint != null)
        {
            AimAtWorld(lastAimPoint.Value.GetRealPosition());
        }
        if (aimPoint != null && Attackable.IsAlive(caster))
        {
            aimPoint.transform.position = caster.Position + aimPointOffset;
            if (traectoryPoints != null)
            {
                for (int i = 0; i < traectoryPoints.Length; i++)
                {
                    Renderer renderer = traectoryPoints[i].GetComponentInChildren<Renderer>();
                    Color color = renderer.GetComponent<Renderer>().material.color;
                    // Alpha fades linearly along the arc: dot 0 is opaque, dot 10 is 0.5, and dot
                    // 19 is 0.05.
                    color.a = (traectoryPoints.Length - i * 1.0f) / traectoryPoints.Length;
                    // Each dot is placed three physics steps further along the arc than the one
                    // before.
                    traectoryPoints[i].transform.position = GetTrajectoryPoint(LaunchPoint, GetVelocity(), i * 3);
                    renderer.material.color = color;
                }
            }
        }
    }

    Vector3 GetTrajectoryPoint(Vector3 startingPosition, Vector3 initialVelocity, float timestep)
    {
        // Gives the position after n steps of fixedDeltaTime dt as p0 + n·dt·v + (n²+n)/2·dt²·g,
        // which matches stepping where velocity gains gravity before each move. For n = 1 this
        // gives p0 + dt·v + dt²·g.
        float physicsTimestep = Time.fixedDeltaTime;
        Vector3 stepVelocity = physicsTimestep * initialVelocity;
        Vector3 stepGravity = physicsTimestep * (physicsTimestep * Physics.gravity);

        return startingPosition + timestep * stepVelocity + (timestep * timestep + timestep) * stepGravity / 2.0f;
    }

    public override void Cancel()
    {
        ClearAim();
        base.Cancel();
    }

    private void ClearAim()
    {
        lastAimPoint = null;
        if (aimPoint != null)
        {
            Destroy(aimPoint.gameObject);
            aimPoint = null;
            if (traectoryPoints != null)
            {
                for (int i = 0; i < traectoryPoints.Length; i++)
                {
                    traectoryPoints[i].gameObject.SetActive(false);
                }
            }
        }
    }

	public override void ToggleCast() {
        AllowAction(null);
	}

    public Vector3? AimAtRaw(Vector3 position, float power, bool shelter)
    {
        // AimAt returns the elevation angle, or NaN when this speed cannot reach the position.
        float rotate = MathUtils.AimAt(LaunchPoint, position, Physics.gravity.y, power, shelter);
        if (!float.IsNaN(rotate))
        {
            // The horizontal x-z direction is scaled by cos and the vertical part by sin, so the
            // vector's length equals power.
            Vector3 dir2d = (new Vector3(position.x - LaunchPoint.x, 0, position.z - LaunchPoint.z).normalized) * Mathf.Cos(rotate);
            return new Vector3(dir2d.x, Mathf.Sin(rotate), dir2d.z) * power;
        }
        else
        {
            return null;
        }
    }

    public bool AimAt(Attackable victim, bool forcePrediction = false)
    {
        if (victim == null)
        {
            Debug.LogError("Vistim is NULL!");
            return false;
        }
        float dis = Mathf.Abs(LaunchPoint.x - victim.Position.x);
        // Speed rises with horizontal distance and is clamped to between 2 and MaxPower. With
        // MaxPower 9 and range 6, a target 1 away gives 3, and one 3 or more away gives 9.
        float targetedPower = Mathf.Clamp(dis / config.AttackRange * MaxPower * 2, 2, MaxPower);
        Vector3? throwDirection = AimAtRaw(victim.Position, targetedPower, false);
        if (throwDirection == null)
        {
            return false;
        }
        // The target's velocity times the flight time shifts the aim point to where the target is
        // expected to be.
        float hittingTime = GetTime(throwDirection.Value, victim.Position);
        Vector3 deltaInfluence = hittingTime * victim.graphTraveler.GetVelocity();
        Vector3? finalDirection = AimAtRaw(victim.Position + deltaInfluence, targetedPower, false);
        if (finalDirection != null)
        {
            this.throwDirection = finalDirection.Value;
            this.targetPoint = victim.Position;
            return true;
        }
        else if (forcePrediction)
        {
            Debug.Log("!finalVelocity.HasValue");
            return false;
        }

        this.throwDirection = throwDirection.Value;
        // targetPoint stays the target's current position even when the velocity leads it.
        this.targetPoint = victim.Position;
        return true;
    }

    protected override Vector3 TargetPoint
    {
        get { return targetPoint; }
    }
}
