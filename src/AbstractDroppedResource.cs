/*
 * Dropped pickups that sit near a graph position for a limited time and are collected by the local
 * player's hero. ManualStart must run first: it places the drop, wires child TriggerProxyObjects
 * to this drop, and schedules a one-off collection check, blinking and destruction. Walking onto a
 * proxy or the delayed check calls OnWalked, which filters the walker and hands the player to the
 * subclass's Collect.
 */
using System.Collections;
using UnityEngine;

public abstract class AbstractDroppedResource : GraphObject {

    public float lifeTime = 10f;
    public float Radius = 1f;

    protected bool collected;

    public override GraphPosition GraphPosition { get; set; }

    public virtual void ManualStart(GraphPosition graphPosition, int dropIndex) {
        // For non-negative dropIndex this gives 0 for 0, -1 for odd and 1 for even values, so
        // dropIndex 3 gives 1 - 1*2 = -1 and an x offset of -0.5.
        int index = (dropIndex == 0) ? 0 : (1 - dropIndex % 2 * 2);
        transform.position = graphPosition.GetRealPosition() + new Vector3
                                 ((index) / 2f, 0, -4f);
        if (transform.position.x > 1000 || transform.position.x < -1000) {
            Debug.LogError("AbstractDroppedResource illegal position "
                + transform.position);
        }
        objects = GetComponentsInChildren<TriggerProxyObject>();
        foreach (TriggerProxyObject o in objects) {
            o.ManualStart(graphPosition, this);
        }
        childAnimation = GetComponentInChildren<Animation>();
        GraphPosition = graphPosition;
        // Blinking starts 3 seconds before the Destroy scheduled below.
        Invoke("Blink", lifeTime - 3);
        // One delayed check picks up a hero already standing on the drop when it appears.
        Invoke("CheckCollected", 0.5f);
        Destroy(gameObject, lifeTime);
    }

    public void CheckCollected(){
        foreach (Attackable A in
                 The.Cells.GetAttackablesInRange(The.Players.Local.player,
                     transform.position, Radius, Radius)) {
            // Keeps only attackables whose x lies within Radius of the drop.
            if (Mathf.Abs(A.Position.x - transform.position.x) < Radius) {
                OnWalked(A.graphTraveler);
            }
        }
    }

    void OnDestroy() {
        // Skips proxies already destroyed before this object.
        foreach (TriggerProxyObject o in objects) {
            if (o != null)
                o.GraphPosition.Edge.RemoveObject(o);
        }
    }

    private TriggerProxyObject[] objects;
    protected Animation childAnimation;

    void Blink() {
        StartCoroutine(BlinkingCoroutine());
    }

    IEnumerator BlinkingCoroutine() {
        Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
        // Never exits; it stops only when the object is destroyed.
        while (true) {
            foreach (Renderer r in renderers) {
                r.enabled = false;
            }
            yield return new WaitForSeconds(0.2f);
            foreach (Renderer r in renderers) {
                r.enabled = true;
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    public override WalkResult OnWalked(GraphTraveler walker) {
        // Only a non-flying local hero collects, and only while collected is false.
        if (FitGraphTraveler(walker) && !collected) return Collect(walker.player);
        return WalkResult.None;
    }

    private static bool FitGraphTraveler(GraphTraveler walker) {
        return walker.IsHero() && walker.player == The.Players.Local
            && walker.attackable != null
            && !walker.attackable.HasCategory(UnitCategory.Flying);
    }

    public abstract WalkResult Collect(PlayerClass walker);
}
