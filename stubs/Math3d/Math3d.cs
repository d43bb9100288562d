// Stand-in for the community Math3d helper: the two line intersections the game calls.
using UnityEngine;

public static class Math3d
{
    const float Epsilon = 1e-5f;

    // Intersection of the infinite line linePoint + t * lineVec with the plane through planePoint; false when they are parallel.
    public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
    {
        float along = Vector3.Dot(lineVec, planeNormal);
        if (Mathf.Abs(along) < Epsilon * lineVec.magnitude * planeNormal.magnitude)
        {
            intersection = Vector3.zero;
            return false;
        }
        float t = Vector3.Dot(planePoint - linePoint, planeNormal) / along;
        intersection = linePoint + lineVec * t;
        return true;
    }

    // Intersection of two infinite lines; false when they are parallel or skew (their closest points apart).
    public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
        intersection = Vector3.zero;
        float a = Vector3.Dot(lineVec1, lineVec1), b = Vector3.Dot(lineVec1, lineVec2), c = Vector3.Dot(lineVec2, lineVec2);
        float denominator = a * c - b * b;
        if (denominator <= Epsilon * a * c) return false;
        Vector3 offset = linePoint1 - linePoint2;
        float d = Vector3.Dot(lineVec1, offset), e = Vector3.Dot(lineVec2, offset);
        Vector3 closest1 = linePoint1 + lineVec1 * ((b * e - c * d) / denominator);
        Vector3 closest2 = linePoint2 + lineVec2 * ((a * e - b * d) / denominator);
        float scale = Mathf.Max(1f, Mathf.Max(linePoint1.magnitude, linePoint2.magnitude));
        if ((closest1 - closest2).magnitude > 1e-4f * scale) return false;
        intersection = closest1;
        return true;
    }
}
