/*
 * Spawns regions from a prefab that hide positions along the x axis, and answers visibility
 * queries against the regions that are currently active. A region appears in the scene at once but
 * only joins the active list after delay seconds. It leaves the list duration seconds later and is
 * destroyed one second after that. Both timers run as coroutines on the region's own component.
 * IsVisible and GetVisibleK only check the active list.
 */
using System.Collections.Generic;
using UnityEngine;

internal class InvisibilityRegions
{
    private List<InvisibleRegion> regions = new List<InvisibleRegion>();

    internal void AddInvisibleRegion(Vector3 center, float radius, float duration, float delay)
    {
        // Needs a Resources prefab named "InvisibleRegion" that carries an InvisibleRegion
        // component; otherwise the following lines throw.
        Transform transform = (Object.Instantiate(Resources.Load("InvisibleRegion", typeof(GameObject))) as GameObject).transform;
        var region = transform.GetComponent<InvisibleRegion>();
        transform.position = center + Vector3.back * 3; // leading 2d objects to jump from under borders to display
        // Only x is stored, so the region hides a vertical band whatever the y or z.
        region.SetCenter(center.x);
        region.SetRadius(radius);

        region.StartCoroutine(AddInvisibleRegionCoroutine(region, duration, delay));
    }

    private System.Collections.IEnumerator AddInvisibleRegionCoroutine(InvisibleRegion region, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        regions.Add(region);

        region.StartCoroutine(RemoveRegion(region, duration));
    }

    internal bool IsVisible(Vector3 position)
    {
        foreach (var r in regions)
        {
            if (r.IsInside(position))
            {
                return false;
            }
        }
        return true;
    }

    private System.Collections.IEnumerator RemoveRegion(InvisibleRegion regionToRemove, float duration)
    {
        yield return new WaitForSeconds(duration);
        regions.Remove(regionToRemove);
        Object.Destroy(regionToRemove.gameObject, 1);
    }

    public float GetVisibleK(Vector3 position)
    {
        if (regions.Count == 0)
        {
            return 1;
        }
        // The lowest factor wins, so regions giving 0.4 and 0.7 yield 0.4.
        float lowestK = 1;
        foreach (var r in regions)
        {
            if (r.GetVisionK(position) < lowestK)
            {
                lowestK = r.GetVisionK(position);
            }
        }
        return lowestK;
    }

}
