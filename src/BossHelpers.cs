using UnityEngine;

/// <summary>
/// Parabola helpers shared by the bosses' throws and the grapple fall. A throw leaves the start at
/// angleDegrees above the horizontal, heading along directionXZ, and falls under gravity.
/// </summary>
public static class BossHelpers
{
    //--------------------------------------------------------------------

    /// <summary>
    /// Works out the launch that lands on end: the horizontal direction, the launch speed and the
    /// flight time. The target must lie below the line of the launch angle.
    /// </summary>
    public static void InitialiseParabola(Vector3 start, Vector3 end, ref Vector3 directionXZ, ref float speed, ref float time, float angleDegrees, float gravity)
    {
        Vector3 deltaXZ = new Vector3(end.x - start.x, 0.0f, end.z - start.z);
        float distanceXZ = deltaXZ.magnitude;
        float height = end.y - start.y;

        float angle = angleDegrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        directionXZ = distanceXZ > 0.0f ? deltaXZ / distanceXZ : Vector3.zero;

        // At horizontal distance d: height = d tan(a) - g d^2 / (2 v^2 cos^2(a)), solved for v.
        float rise = distanceXZ * sin / cos - height;
        speed = Mathf.Sqrt(gravity * distanceXZ * distanceXZ / (2.0f * cos * cos * rise));
        time = distanceXZ / (speed * cos);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The position on the parabola time seconds after leaving start.
    /// </summary>
    public static Vector3 SolveParabola(Vector3 start, Vector3 directionXZ, float speed, float angleDegrees, float gravity, float time)
    {
        float angle = angleDegrees * Mathf.Deg2Rad;
        float horizontal = speed * Mathf.Cos(angle) * time;
        float vertical = speed * Mathf.Sin(angle) * time - 0.5f * gravity * time * time;

        return start + directionXZ * horizontal + Vector3.up * vertical;
    }

    //--------------------------------------------------------------------
}
