using UnityEngine;

/// <summary>
/// A lane's path across a kit: a polyline of points in the kit's local space, measured by distance
/// along it. Positions and rotations come out in world space, so they follow the kit as it moves.
/// </summary>
public class Spline
{
    private Transform transform;
    private Vector3[] points;
    private float[] pointDistances;

    public float length
    {
        get;
        private set;
    }

    //--------------------------------------------------------------------

    public Spline(Transform transform, Vector3[] localPoints)
    {
        this.transform = transform;
        points = localPoints;
        pointDistances = new float[points.Length];

        for (int i = 1; i < points.Length; ++i)
        {
            pointDistances[i] = pointDistances[i - 1] + Vector3.Distance(points[i - 1], points[i]);
        }

        length = pointDistances[points.Length - 1];
    }

    //--------------------------------------------------------------------

    public float ConvertDistanceToNormalizedParameter(float distance)
    {
        return distance / length;
    }

    //--------------------------------------------------------------------

    public float ConvertNormalizedParameterToDistance(float normalized)
    {
        return normalized * length;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// World position at a distance along the spline. Distances before the start or past the end
    /// carry on along the first or last segment.
    /// </summary>
    public Vector3 GetPosition(float distance)
    {
        int segment = FindSegment(distance);
        float segmentLength = pointDistances[segment + 1] - pointDistances[segment];
        float t = (distance - pointDistances[segment]) / segmentLength;

        Vector3 localPosition = points[segment] + (points[segment + 1] - points[segment]) * t;
        return transform.TransformPoint(localPosition);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// World rotation at a distance along the spline, facing the direction of travel.
    /// </summary>
    public Quaternion GetRotation(float distance)
    {
        int segment = FindSegment(distance);
        Vector3 localDirection = points[segment + 1] - points[segment];
        return Quaternion.LookRotation(transform.TransformDirection(localDirection), Vector3.up);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Distance along the spline of the point closest to a world position.
    /// </summary>
    public float GetClosestDistance(Vector3 worldPosition)
    {
        Vector3 localPosition = transform.InverseTransformPoint(worldPosition);

        float closestDistance = 0.0f;
        float closestSqrMagnitude = Mathf.Infinity;

        for (int i = 0; i < points.Length - 1; ++i)
        {
            Vector3 segment = points[i + 1] - points[i];
            float segmentLength = pointDistances[i + 1] - pointDistances[i];
            float along = Mathf.Clamp(Vector3.Dot(localPosition - points[i], segment) / segmentLength, 0.0f, segmentLength);
            Vector3 closest = points[i] + segment * (along / segmentLength);

            float sqrMagnitude = (localPosition - closest).sqrMagnitude;
            if (sqrMagnitude < closestSqrMagnitude)
            {
                closestSqrMagnitude = sqrMagnitude;
                closestDistance = pointDistances[i] + along;
            }
        }

        return closestDistance;
    }

    //--------------------------------------------------------------------

    private int FindSegment(float distance)
    {
        int segment = 0;
        while (segment < points.Length - 2 && distance > pointDistances[segment + 1])
        {
            ++segment;
        }

        return segment;
    }

    //--------------------------------------------------------------------
}
