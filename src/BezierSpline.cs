using UnityEngine;

/// <summary>
/// A path of joined cubic Bézier curves; the map pieces slide along it. The control points are
/// local to this transform: point 0 starts the path and every curve adds three more (its two
/// handles and its end), so a path of n curves has 3n+1 points.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    public Vector3[] points;

    /// <summary>
    /// The point at t (0 = start, 1 = end, clamped), each curve taking an equal share of t.
    /// Returns it local to this transform when local is true, otherwise in world space.
    /// </summary>
    public Vector3 GetPoint(float t, bool local)
    {
        int curveCount = (points.Length - 1) / 3;
        int i;
        if (t >= 1f)
        {
            t = 1f;
            i = curveCount - 1;
        }
        else
        {
            t = Mathf.Clamp01(t) * curveCount;
            i = (int)t;
            t -= i;
        }

        Vector3 p0 = points[i * 3], p1 = points[i * 3 + 1], p2 = points[i * 3 + 2], p3 = points[i * 3 + 3];
        float u = 1f - t;
        Vector3 point = u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        return local ? point : transform.TransformPoint(point);
    }
}
