using System;
using UnityEngine;

/// <summary>
/// Geometry helpers for the graph, the aiming of thrown grenades and falling units.
/// </summary>
public static class MathUtils {
    /// <summary>
    /// Seconds a body needs to fall the given height from rest; 0 for no height.
    /// </summary>
    public static float GetDropTime(float height) {
        float g = -Physics.gravity.y;
        if (height <= 0 || g <= 0.0001f) {
            return 0;
        }
        return Mathf.Sqrt(2 * height / g);
    }

    /// <summary>
    /// True when x lies between a and b, whichever of them is larger.
    /// </summary>
    public static bool IsBetween(float x, float a, float b) {
        return x >= Math.Min(a, b) && x <= Math.Max(a, b);
    }

    public static float DistanceToLine(Ray ray, Vector3 point) {
        Vector3 direction = ray.direction.normalized;
        return Vector3.Cross(direction, point - ray.origin).magnitude;
    }

    /// <summary>
    /// Parameter t on the second line (origin2 + t * direction2) of its point nearest to the first
    /// line; NaN when the lines are parallel.
    /// </summary>
    public static float ClosestTimeOfApproach(Vector3 origin1, Vector3 direction1, Vector3 origin2, Vector3 direction2) {
        Vector3 w0 = origin1 - origin2;
        float a = Vector3.Dot(direction1, direction1);
        float b = Vector3.Dot(direction1, direction2);
        float c = Vector3.Dot(direction2, direction2);
        float d = Vector3.Dot(direction1, w0);
        float e = Vector3.Dot(direction2, w0);
        float denominator = a * c - b * b;
        if (Math.Abs(denominator) < 1e-8f) {
            return float.NaN;
        }
        return (a * e - b * d) / denominator;
    }

    /// <summary>
    /// Parameters t1 &lt;= t2 (0..1 along the segment) where the segment crosses the circle; a
    /// crossing outside the segment, or none at all, gives NaN.
    /// </summary>
    public static void CrossLineSegmentAndCircle(Vector3 origin, Vector3 direction, Vector3 center, float radius, ref float t1, ref float t2) {
        t1 = float.NaN;
        t2 = float.NaN;
        Vector3 f = origin - center;
        float a = Vector3.Dot(direction, direction);
        if (a < 1e-8f) {
            return;
        }
        float b = 2 * Vector3.Dot(f, direction);
        float c = Vector3.Dot(f, f) - radius * radius;
        float discriminant = b * b - 4 * a * c;
        if (discriminant < 0) {
            return;
        }
        float root = Mathf.Sqrt(discriminant);
        float first = (-b - root) / (2 * a);
        float second = (-b + root) / (2 * a);
        if (first >= 0 && first <= 1) {
            t1 = first;
        }
        if (second >= 0 && second <= 1) {
            t2 = second;
        }
    }

    /// <summary>
    /// Launch angle (radians above the horizontal) that lands a throw of speed power on target;
    /// shelter picks the high arc. NaN when the speed cannot reach it.
    /// </summary>
    public static float AimAt(Vector3 from, Vector3 target, float gravityY, float power, bool shelter) {
        float g = -gravityY;
        Vector3 flat = target - from;
        float height = flat.y;
        flat.y = 0;
        float distance = flat.magnitude;
        float v2 = power * power;
        if (distance < 0.0001f) {
            return height >= 0 ? Mathf.PI / 2 : -Mathf.PI / 2;
        }
        if (g <= 0.0001f) {
            return Mathf.Atan2(height, distance);
        }
        float discriminant = v2 * v2 - g * (g * distance * distance + 2 * height * v2);
        if (discriminant < 0) {
            return float.NaN;
        }
        float root = Mathf.Sqrt(discriminant);
        return Mathf.Atan((shelter ? v2 + root : v2 - root) / (g * distance));
    }
}
