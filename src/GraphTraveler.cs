/*
 * Moves a unit along a PlayerGraph road network and keeps its transform, facing, shadow, minimap
 * icon, vision and network copies in step. Position lives in graphPosition, an edge plus travel
 * along it; each Update advances it through graph.GetShiftedPosition, then UpdatePosition derives
 * WorldPosition and RealDirection and places the transform at WorldPosition plus offset. Movement
 * is either automatic (moveAutomatic, optionally toward TargetPosition) or manual, where
 * MoveForward keeps the unit walking for a couple of frames. A reused instance is reset with
 * ManualAwake; player and config are then assigned and ManualStart is called. The network owner
 * broadcasts position, facing, speed and flight changes by RPC, and receivers apply them without
 * sending them again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Управление перемещением по графу и интерполяциями направлений
/// </summary>
public class GraphTraveler : Script
{
    /// <summary>
    /// In Other, both the Walking and Idle animator flags are cleared, and Update neither walks nor
    /// checks teleports or automatic facing.
    /// </summary>
    public enum State
    {
        Walk,
        Idle,
        Other
    }
    internal UnitLevelConfig config;
    internal LivingCreature attackable;
    internal MonsterShadow shadow;
    bool shadowReplaced = false;
    internal PlayerClass player;
	internal PlayerGraph graph;
    /// <summary>
    /// A spawn-touching edge shorter than this counts as the spawn edge in IsOnSpawnEdge.
    /// </summary>
    const float SpawnEdgeMaxLength = 2.5f;
    State _state = State.Walk;
    public State state {
        get {
            return _state;
        } set {
            // Animator flags are pushed only on a real change of state.
            if (value != _state) {
                _state = value;
                if (monster != null && monster.animator != null) {
                    monster.animator.Walking = _state == State.Walk;
                    monster.animator.Idle = _state == State.Idle;
                }
            }
        }
    }
    GraphPosition _graphPosition;
    internal Vector3 WorldPosition { get; private set; } // Derived param
    public GraphDirection WantDirection { get; private set; }
    internal GraphPosition graphPosition {
        get { return _graphPosition; } private set {
            // Keeps each edge's occupant list in step: the traveler leaves its old edge, if any,
            // and joins the new one only when the edge changes; moving along the same edge only
            // updates travel and direction.
            if (_graphPosition.Edge != value.Edge) {
                if (_graphPosition.Edge != null)    _graphPosition.Edge.Remove(this);
                                                    value.Edge.Add(this);
            }
            _graphPosition = value;
        }
    }
    // Direction to which the bottom of the monster's sprite is looking.
    public Vector3 RealDirection { get; private set; } // Derived param
    /// <summary>
    /// Null while walking by direction alone; when set, WalkToNextNode steers toward it every
    /// frame.
    /// </summary>
    GraphPosition? TargetPosition;
    internal Vector3 lookTarget; // Field for externals
    internal Vector3 offset; // Field for externals
    internal bool AllowRotation;
    internal Monster monster;
    internal mfloat Speed;
    internal Transform icon;
    /// <summary>
    /// Frames left before a manual walk stops; MoveForward sets it to 2 and Update counts it down.
    /// </summary>
    int walkedLastFrame;
    internal bool moveAutomatic;
    Vector3? LookToDirectionAutomatic;
    internal VolumeKind volumeKind = VolumeKind._3D;
    internal bool Is2D;
    bool onceAwakeCalleed;
    /// <summary>
    /// Asked when the graph reports a stop; returning false keeps the unit walking, while true or
    /// no handler stops it.
    /// </summary>
    internal System.Func<GraphTraveler, bool> OnStop;
    public void OnceAwake()
    {
        shadow = GetComponentInChildren<MonsterShadow>();
        attackable = GetComponent<LivingCreature>();
        monster = GetComponent<Monster>();
    }
    public void ManualAwake()
    {
        // ManualAwake may run many times on a reused object; the component lookups run only on the
        // first call.
        if (!onceAwakeCalleed)
        {
            OnceAwake();
            onceAwakeCalleed = true;
        }
        // config and player are cleared here and must be assigned before ManualStart, which reads
        // config.Speed and, through ResetPosition, player.DefaultDirection.
        config = null;
        player = null;
        graph = null;

        state = State.Walk;
        // Written to the backing field, so no edge Add or Remove runs for this reset.
        _graphPosition = new GraphPosition();
        WantDirection = GraphDirection.Left;
        TargetPosition = null;
        lookTarget = new Vector3();
        offset = new Vector3();
        AllowRotation = false;
        Speed = null;
        walkedLastFrame = 0;
        moveAutomatic = false;
        LookToDirectionAutomatic = null;
        volumeKind = VolumeKind._3D;
        Is2D = false;
        OnStop = null;
        shadowReplaced = false;
    }
    internal void ManualStart(PlayerGraph pgraph, Node spawn, Vector3 vectorOffset, VolumeKind _volumeKind)
    {
        volumeKind = _volumeKind;
        Is2D = volumeKind != VolumeKind._3D;
        graph = pgraph;
        offset = vectorOffset;
        ResetPosition(spawn);
        SynchronizePosition();
        // Speed is created only here, so SetConfig, AddSpeedModifier and GetSpeed need ManualStart
        // to have run first.
        Speed = new mfloat(config.Speed, MMode.MultiplyAll);
        UpdateShadow();
    }
    public void SetIcon(string iconName) {
        // A level without the HUD has no minimap to show icons on.
        if (icon == null && GameUIPanel.GetMinimapPanel() != null) {
            var panel = GameUIPanel.GetMinimapPanel();
            icon = panel.AddIcon(iconName);
            UpdateIconPosition();
            UpdateIconVisibility();
        }
    }
    public void ResetPosition(Node spawn = null)
    {
        GraphDirection _;
        // The direction GetStartPosition reports is discarded; the want direction comes from the
        // player instead.
        graphPosition = graph.GetStartPosition(out _, spawn ?? graph.Spawn);
        WantDirection = player.DefaultDirection;
        UpdatePosition();
        var b = RealDirection;
        // The vertical part is dropped so the initial LookAt turns the unit only around the
        // vertical axis.
        b.y = 0;
        if (AllowRotation)
        {
            transform.LookAt(transform.position + b);
        }
    }
    void Update()
    {
        if (state == State.Walk)
        {
            WalkToNextNode();
            // Manual walk trace with walkedLastFrame 2: frame 1 steps and counts down to 1, frame
            // 2 steps and counts down to 0, frame 3 steps and then stops, unless MoveForward ran
            // again in between.
            if (walkedLastFrame == 0 && !moveAutomatic)
            {
                StopMove();
            }
            if (walkedLastFrame > 0) walkedLastFrame--;
        }
        if (state != State.Other)
        {
            // Teleport and automatic-facing checks are throttled: with DelayScale 3 they run only
            // on frames whose number divides by 3.
            if (QualityDetection.DelayScale == 1 || Time.frameCount % QualityDetection.DelayScale == 0)
            {
                if (graph.IsTeleport(graphPosition.a))
                {
                    // A teleport fires only when both ends of the current edge are teleport nodes;
                    // SetGraphPosition then restarts automatic movement, which broadcasts the
                    // jump.
                    if (graph.IsTeleport(graphPosition.b))
                    {
                        SetGraphPosition(graph.DoTeleport(graphPosition.a));
                    }
                }
                if (LookToDirectionAutomatic != null && attackable.IsAlive())
                {
                    LookToDirectionRaw(LookToDirectionAutomatic);
                }
            }
        }
        UpdatePosition();
        if (state == State.Walk)    UpdateIconPosition();
        UpdateVision();
        UpdateIconVisibility();
    }
    public void UpdateIconPosition()
    {
        var panel = GameUIPanel.GetMinimapPanel();
        if (panel != null) panel.UpdateIconPosition(icon, transform);
    }
    void UpdateIconVisibility()
    {
        var panel = GameUIPanel.GetMinimapPanel();
        if (panel != null) panel.UpdateIconVisibility(icon, attackable);
    }

    /// <summary>
    /// Ищет позицию, где суммарно пройдёт нужное расстояние, если идти по текущему направлению
    /// Нужна, чтобы префаб встал на ровную поверхность
    /// </summary>
    public Vector3 GetFakeShiftedPosition(float distance, GraphDirection shiftDirection)
    {
        // A negative distance shifts backwards: the direction is inverted and the absolute
        // distance is walked.
        var direction = distance > 0 ? shiftDirection : Graph.GetInversed(shiftDirection);
        // The graph walk takes a position facing the walk direction, so the current position is
        // inverted when it faces the other way.
        var workPosition = direction == graphPosition.GetDirection() ? graphPosition : graphPosition.GetInversed();
        bool b;
        var p = graph.GetShiftedPosition(workPosition, direction, Mathf.Abs(distance), null, true, null, out b);
        // When the graph walk sets its stop flag, the result is extrapolated in a straight line
        // from WorldPosition instead of following the graph.
        if (b)
        {
            return WorldPosition + workPosition.GetRealDirection() * distance;
        }
        return p.GetRealPosition();
    }
    public GraphPosition GetShiftedPosition(float distance, GraphDirection shiftDirection)
    {
        var direction = distance > 0 ? shiftDirection : Graph.GetInversed(shiftDirection);
        var workPosition = direction == graphPosition.GetDirection() ? graphPosition : graphPosition.GetInversed();
        bool b;
        return graph.GetShiftedPosition(workPosition, direction, Mathf.Abs(distance), null, true, null, out b);
    }

    // Основной метод передвижения юнита
    void WalkToNextNode()
    {
        // Куда и на сколько идём
        var delta = Time.deltaTime * GetSpeed();
        bool mustStop;
        // The start node is remembered so the position is broadcast only when it changes, not on
        // every frame.
        var prevNode = graphPosition.a;

        if (TargetPosition != null)
        {
            CalculateDirectionToTarget();
        }

        // Рассчитываем новую позицию юнита
        graphPosition = graph.GetShiftedPosition(graphPosition, WantDirection, delta, TargetPosition, !config.IgnoreTeleports, this, out mustStop);
        
        if (mustStop) {
            var doStop = true;
            if (OnStop != null)
            {
                doStop = OnStop(this);
            }
            if (doStop)
            {
                StopMove();
            }
        }
        if (prevNode != graphPosition.a)
        {
            SynchronizePosition();
        }
    }
    // Синхронизируем позицию на графе с позицией GameObject
    internal void UpdatePosition() {
        
        // Without an end node the derived values keep their previous state and only the offset is
        // reapplied.
        if (graphPosition.b != null)
        {
            lookTarget = graphPosition.b.position + offset;
            WorldPosition = graphPosition.GetRealPosition();
            RealDirection = graphPosition.GetRealDirection();
        }   
        transform.position = WorldPosition + offset;
    }

    internal void UpdateShadow()
    {
        if (shadow != null)
        {
            shadow.ManualUpdate(WorldPosition.y);
        }
    }

    internal Vector3 GetRealPosition(GraphPosition graphPosition1)
    {
        return offset + graphPosition1.GetRealPosition();
    }
    void UpdateVision()
    {
        player.Vision.UpdateVision(transform, config.VisionRange);        
    }
    void MoveForward()
    {
        state = State.Walk;
        // Refreshes the manual-walk counter; Update shows how it runs out.
        walkedLastFrame = 2;
    }
    void StartMove()
    {
        MoveForward();
        SynchronizePosition();
    }
    void CalculateDirectionToTarget()
    {
        // On the target's own edge the unit just faces the target point; elsewhere it compares
        // route lengths in both directions.
        if (TargetPosition.Value.IsSameEdge(graphPosition))
        {
            graphPosition = graphPosition.LookTo(Graph.GetDirection(WorldPosition, TargetPosition.Value.GetRealPosition()));
        }
        else
        {
            var forwardDistance = graph.GetDistanceToTargetGoindForward(graphPosition, TargetPosition.Value);
            var backDistance = graph.GetDistanceToTargetGoingBack(graphPosition, TargetPosition.Value);
            ChooseForwardOrBack(backDistance, forwardDistance);
        }
    }
    private void ChooseForwardOrBack(float back, float forward)
    {
        // A NaN distance is treated as no usable route. Equal lengths, within 1e-4, keep the
        // direction, except at travel 1, the edge's end, where the unit flips.
        if (!float.IsNaN(back) && !float.IsNaN(forward) && Mathf.Abs(back - forward)<1e-4)
        {
            if (Mathf.Abs(graphPosition.travel - 1)<1e-4)
            {
                graphPosition = graphPosition.GetInversed();
            }
        }
        else if (!float.IsNaN(back) && float.IsNaN(forward) || !float.IsNaN(back) && !float.IsNaN(forward) && back + 1e-2f < forward) {
            graphPosition = graphPosition.GetInversed();
        }
    }

    internal void StartMove(GraphDirection newDirection, bool automatic = true)
    {
        // Skips the work and the RPC when direction, mode and the absence of a target already
        // match.
        if (WantDirection != newDirection || moveAutomatic != automatic || TargetPosition != null)
        {
            moveAutomatic = automatic;
            TargetPosition = null;
            Turn(newDirection);
            StartMove();
        }
    }
    bool IsWalking()
    {
        return moveAutomatic || walkedLastFrame > 0;
    }

    public void CancelMoveToPosition()
    {
        // With TargetPosition set, the check in StartMove passes, so the target is dropped while
        // the current direction is kept.
        StartMove(WantDirection, true);
    }

    internal void StartMove(GraphPosition targetPosition)
    {
        moveAutomatic = true;
        // The target is stored before CalculateDirectionToTarget, which reads it.
        TargetPosition = targetPosition;
        CalculateDirectionToTarget();
        StartMove();
    }
    internal void ScheduleMove(GraphPosition targetPosition)
    {
        // Stores a target without changing state or broadcasting; WalkToNextNode steers toward it
        // the next time it runs.
        TargetPosition = targetPosition;
    }
    internal void Turn(GraphDirection newDirection)
    {
        if (WantDirection != newDirection)
        {
            // TurnRaw changes direction without broadcasting; Turn adds the broadcast.
            TurnRaw(newDirection);
            SynchronizePosition();
        }
    }
    internal void TurnRaw(GraphDirection newDirection)
    {
        WantDirection = newDirection;
        // graphPosition is inverted so its own direction agrees with WantDirection.
        if (graphPosition.GetDirection() != WantDirection)        {
            graphPosition = graphPosition.GetInversed();
        }
    }
    internal void StopMove() {

        // A unit already idle and not automatic is left alone, so repeated stops send no RPC.
        if (state == State.Walk || moveAutomatic) {
            state = State.Idle;
            moveAutomatic = false;
            SynchronizePosition();
        }
    }

    /// <summary>
    /// Позиционирует юнита на ближайший участок дороги
    /// </summary>
    public void AttachToGraph()
    {
        // offset is removed because the transform sits at WorldPosition plus offset.
        graphPosition = graph.GetNearestPosition(transform.position - offset, WantDirection);
    }
    void SynchronizePosition() {
        // Only the network owner sends; receivers reach here through StartMove or StopMove but do
        // not send again.
        if (attackable != null && attackable.IsNetworkOwner) {
            GetComponent<NetworkView>().RPC("ReceivePositionRPC", RPCMode.Others,
                graphPosition.a.Id, graphPosition.b.Id, graphPosition.travel, (int)WantDirection, IsWalking(),
                TargetPosition != null ? TargetPosition.Value.a.Id : -1,
                TargetPosition != null ? TargetPosition.Value.b.Id : -1,
                TargetPosition != null ? TargetPosition.Value.travel : 0
            );
        }
    }
    [RPC]
    void ReceivePositionRPC(int a, int b, float travel, int fdirection, bool fmoveAutomatic, int targeta, int targetb, float targettravel)
    {
        // a[B]-----[travel]-----b
        graphPosition = The.Graph.GetPosition(a, b, travel);
        // Rebuilds the movement mode: toward the target, in a direction, or stopped.
        if (targeta >= 0 && fmoveAutomatic)
        {
           var target = The.Graph.GetPosition(targeta, targetb, targettravel);
           StartMove(target);
        }
        else if (fmoveAutomatic) {
            StartMove((GraphDirection)fdirection);
        } else {
            StopMove();
        }
    }
    internal void LookToDirectionRaw(Vector3? directionVector = null)
    {
        var rotation = transform.rotation.eulerAngles;
        // No direction means facing yaw 90; the two-sided 2D case also makes scale z positive so
        // the sprite is not mirrored.
        if (directionVector == null || directionVector == Vector3.zero)
        {
            if (volumeKind != VolumeKind._2DTwoSided)
            {
                transform.rotation = Quaternion.Euler(rotation.x, 90, 0);
            }
            else
            {
                transform.rotation = Quaternion.Euler(rotation.x, 90, 0);
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Mathf.Abs(transform.localScale.z));
            }
        }
        else
        {
            if (volumeKind == VolumeKind._2DTwoSided)
            {
                // Two-sided sprites turn between yaw 90 and 270 by the sign of x.
                transform.rotation = directionVector.Value.x > 0 ? Quaternion.Euler(rotation.x, 90, 0) : Quaternion.Euler(rotation.x, 270, 0);
            }
            else if (volumeKind == VolumeKind._2DOneSided)
            {
                transform.rotation = Quaternion.Euler(rotation.x, 90, 0);
                var sc = Mathf.Abs(transform.localScale.z);
                float newTargetZ;
                // One-sided sprites keep yaw 90 and mirror through the sign of scale z; an x
                // within 1e-4 of zero keeps the current mirroring.
                if (directionVector.Value.x > 1e-4)
                {
                    newTargetZ = sc;
                }
                else if (directionVector.Value.x < -1e-4)
                {
                    newTargetZ = -sc;
                }
                else {
                    newTargetZ = transform.localScale.z;
                }
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, newTargetZ);
            }

            if (config.AlignHorizontally)
            {
                //выравнивание
                var targetDir = Vector3.Cross((graphPosition.b.position - graphPosition.a.position).normalized, Vector3.forward); // Прямая под ногами
                if (targetDir.y < 0) targetDir = -targetDir; // Прямая под ногами
                var newTargetDir = directionVector.Value;
                if (volumeKind == VolumeKind._2DOneSided)
                {
                    newTargetDir = new Vector3(1, 0, 0);
                }
                else if (volumeKind == VolumeKind._2DTwoSided)
                {
                    newTargetDir = newTargetDir.x > 0 ? new Vector3(1, 0, 0) : new Vector3(-1, 0, 0);
                }                

                

                var targetRotation = transform.rotation;
                targetRotation.SetLookRotation(newTargetDir); // Прямо нужного направления
                var q1 = Quaternion.FromToRotation(targetRotation * Vector3.up, targetDir); // Подгоняет вектор вверх первых кватернионов к нужному вектору
                targetRotation = q1 * targetRotation;
                // Slerp by RotationSpeed times deltaTime eases toward the target rather than
                // snapping: at speed 5 and a 0.02 s frame it closes 10% of the gap.
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, config.RotationSpeed * Time.deltaTime);
            }
            else if (!Is2D)
            {
                // 3D units turn only around the vertical axis; a purely vertical direction is
                // ignored.
                var flatDirection = directionVector.Value;
                flatDirection.y = 0;
                if (flatDirection != Vector3.zero)
                {
                    var targetRotation = transform.rotation;
                    targetRotation.SetLookRotation(flatDirection); // Прямо нужного направления
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, config.RotationSpeed * Time.deltaTime);
                }
            }
        }
    }
    internal void LookAt(Vector3 position)
    {
        if (!AllowRotation) return;
        var futureLook = position - transform.position;
        //через RPCMode.OthersBuffered синхронизация происходит так, что всем телепортируются все юниты для новичков при входе в игру
        
        if (LookToDirectionAutomatic == null || LookToDirectionAutomatic.Value != futureLook)
        {
            if (attackable.IsNetworkOwner)
            {
                // The world position is sent, not the direction; each receiver works out the
                // direction from its own transform in LookAt.
                GetComponent<NetworkView>().RPC("ReceiveLookAtRPC", RPCMode.Others, position);
            }
            LookToDirectionAutomatic = futureLook;
            LookToDirectionRaw(LookToDirectionAutomatic);
        }
    }
    [RPC]
    void ReceiveLookAtRPC(Vector3 direction)
    {
        LookAt(direction);
    }
    internal void StopLookAt()
    {
        // Clears the automatic facing target; the current rotation stays as it is.
        LookToDirectionAutomatic = null;
    }
    public float GetVelocityX()
    {
        // Velocity is reported only for automatic movement; manual walking reads as zero.
        if (moveAutomatic)
        {
            return GetSpeed()*graphPosition.GetRealDirection().x;
        }
        return 0;
    }
    public Vector3 GetVelocity()
    {
        if (moveAutomatic)
        {
            return GetSpeed() * RealDirection;
        }
        return Vector3.zero;
    }
    internal float GetSpeed()
    {
        // Base speed with its modifiers, times the current edge's speed coefficient.
        return Speed.GetValue() * graphPosition.GetSpeedK();
    }
    public bool IsWithinOnOneEdge(Vector3 position, float distance)
    {
        // A straight-line distance test against WorldPosition; no graph walk is done.
        return Vector3.Distance(WorldPosition, position) <= distance;
    }
    public void Fly(float timeToFly = 2, float liftSpeed = 1)
    {
        if (attackable != null && attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("FlyRPC", RPCMode.Others, timeToFly, liftSpeed);
        }
        // The RPC goes out before the local coroutine starts, so remote copies begin rising at
        // about the same time.
        StartCoroutine(StartFlyRoutine(timeToFly, liftSpeed));
    }
    IEnumerator StartFlyRoutine(float timeToFly, float liftSpeed)
    {
        float landTime = Time.time + timeToFly;
        // Each step follows a yield, so the rise is about liftSpeed times timeToFly: 2 s at 1 unit
        // per second lifts about 2 units.
        while (landTime >= Time.time)
        {
            yield return null;
            offset = new Vector3(offset.x, offset.y + Time.deltaTime * liftSpeed, offset.z);
            SetYOfffset(offset.y);
        }
    }
    [RPC]
    public void FlyRPC(float timeToFly, float liftSpeed)
    {
        Fly(timeToFly, liftSpeed);
    }
    public void Land(float duration, float liftSpeed = 1)
    {
        if (attackable != null && attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("LandRPC", RPCMode.Others, duration, liftSpeed);
        }
        StartCoroutine(StopFlyRoutine(duration, liftSpeed));
    }
    IEnumerator StopFlyRoutine(float duration, float liftSpeed)
    {
        float landTime = Time.time + duration;
        while (landTime >= Time.time)
        {
            yield return null;
            SetYOfffset(offset.y - Time.deltaTime * liftSpeed);
        }
        // Whatever the per-frame steps added up to, the unit ends exactly at offset 0.
        SetYOfffset(0);        
    }
    void SetYOfffset(float y)
    {
        offset.y = y;
        UpdatePosition();
        UpdateShadow();        
    }
    [RPC]
    public void LandRPC(float duration, float liftSpeed)
    {
        Land(duration, liftSpeed);
    }
    public void Detach()
    {
        // Disabling the component stops Update, so walking, teleports, icon and vision refresh
        // pause until Attach.
        enabled = false;
        state = State.Idle;
    }
    public void Attach()
    {
        enabled = true;
    }

    public Node GetNearestPath(Node targetNode)
    {
        return graph.GetNearestPath(graphPosition.a, targetNode);
    }
    public GraphDirection? GetNearestDirection(Node targetNode)
    {
        var nearestPath = GetNearestPath(targetNode);
        if (nearestPath != null)
        {
            return Graph.GetDirection(graphPosition.a, nearestPath);
        }
        return null;
    }

    public void SetGraphPosition(GraphPosition graphPosition1)
    {
        graphPosition = graphPosition1;
        UpdatePosition();
        if (moveAutomatic)
        {
            StartMove();
        }
    }
    public void SetSpeed(float newSpeed)
    {
        Speed = new mfloat(newSpeed, MMode.MultiplyAll);
        if (attackable != null && attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("SetSpeedRPC", RPCMode.Others, newSpeed);
        }
    }
    [RPC]
    void SetSpeedRPC(float newSpeed)
    {
        SetSpeed(newSpeed);
    }

    public void Die()
    {
        moveAutomatic = false;
        if (icon != null)
        {
            NGUITools.DestroyImmediate(icon.gameObject);
            icon = null;
        }
        
        // Only a replaced shadow is destroyed, since ReplaceShadow parented that aura to this
        // unit.
        if (shadowReplaced && shadow != null)
        {
            Destroy(shadow.gameObject);
        }
        
    }
    public mfloat.Modifier AddSpeedModifier(float effectPower, float duration)
    {
        if (attackable != null && attackable.IsNetworkOwner)
        {
            // Each copy builds its own modifier; the returned handle refers only to the local one.
            GetComponent<NetworkView>().RPC("AddSpeedModifierRPC", RPCMode.Others, effectPower, duration);
        }
        return Speed.AddModifier(effectPower, duration);
    }

    [RPC]
    public void AddSpeedModifierRPC(float effectPower, float duration)
    {
        AddSpeedModifier(effectPower, duration);
    }
    public void SetConfig(UnitLevelConfig unitConfig)
    {
        config = unitConfig;
        // Requires Speed to exist, so this runs after ManualStart.
        Speed.SetBaseValue(config.Speed);
    }

    public bool IsOnSpawnEdge()
    {
        if (graphPosition.a == graph.Spawn || graphPosition.b == graph.Spawn)
        {
            // With a spawn-touching edge of length 2.0 this is true; at 3.0 it is false.
            return graphPosition.Edge.Length < SpawnEdgeMaxLength;
        }
        return false;
    }
    public void FlyAndDelegate(int flyTime, int liftSpeed, System.Action action)
    {
        if (attackable != null && attackable.IsNetworkOwner)
        {
            // The ints are widened to float to match FlyRPC's signature; remote copies only fly,
            // and the action runs only here.
            GetComponent<NetworkView>().RPC("FlyRPC", RPCMode.Others, (float)flyTime, (float)liftSpeed);
        }
        StartCoroutine(StartFlyAndDelegateCoroutine(flyTime, liftSpeed, action));
    }
    IEnumerator StartFlyAndDelegateCoroutine(int flyTime, int liftSpeed, System.Action action)
    {
        yield return StartCoroutine(StartFlyRoutine(flyTime, liftSpeed));
        // Runs after the rise coroutine has finished.
        action();
    }
    public void ResetOffset()
    {
        // Only y is reset and UpdatePosition is not called, so the transform moves on the next
        // Update.
        offset.y = 0;
        if (attackable != null && attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("ResetOffsetRPC", RPCMode.Others);
        }
    }

    [RPC]
    public void ResetOffsetRPC()
    {
        ResetOffset();
    }
    public bool IsMoving()
    {
        // The threshold treats speeds slowed to near zero by modifiers as not moving.
        return moveAutomatic && GetSpeed() > 0.0001f;
    }

    public void ReplaceShadow(Transform aura)
    {
        // Destroy on a component removes only the old MonsterShadow component, not its GameObject.
        Destroy(shadow);
        shadowReplaced = true;
        shadow = aura.GetComponent<MonsterShadow>();
        // The aura becomes a child centred on the unit before it is shown at the current height.
        aura.parent = transform;
        aura.localPosition = Vector3.zero;
        UpdateShadow();
        attackable.AddRenderer(aura);
    }

    public bool IsHero() {
        return monster != null && monster.IsHero;
    }
}
