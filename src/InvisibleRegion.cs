/*
 * Keeps a band on the x axis and rates visibility from 0 inside Radius of Center, rising linearly
 * to 1 one unit beyond it.
 */
using UnityEngine;

internal class InvisibleRegion : MonoBehaviour
{
    private float Center;
    private float Radius;
    internal void SetCenter(float center)
    {
        Center = center;
    }
    internal void SetRadius(float radius)
    {
        Radius = radius;
    }

    public bool IsInside(Vector3 position)
    {
        return GetVisionK(position) < 0.0001f;
    }

    public float GetVisionK(Vector3 position)
    {
        // With Center 5 and Radius 2, x = 7.5 gives 0.5.
        return Mathf.Clamp01(Mathf.Abs(position.x - Center) - Radius);
    }
}
