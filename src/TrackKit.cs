using UnityEngine;

/// <summary>
/// One straight piece of track on a kit prefab. Its three lanes run from the kit's origin along
/// local -z for length units, at local x of +laneWidth (Left), 0 (Middle) and -laneWidth (Right),
/// so a runner heading down -z has the Left lane on its left. Each lane ends at a child
/// "End_Left", "End_Middle" or "End_Right", where Track places the next chunk.
/// </summary>
public class TrackKit : MonoBehaviour
{
    public float length = 30.0f;
    public float laneWidth = 3.6f;

    public bool isJunction;
    public SplineNode leftJunctionNode;
    public SplineNode rightJunctionNode;

    [HideInInspector]
    public TrackChunk_New chunk;
    [HideInInspector]
    public TrackKit nextKit;
    [HideInInspector]
    public TrackKit previousKit;
    [HideInInspector]
    public bool isJunctionResolved;

    private Spline[] splines;

    //--------------------------------------------------------------------

    void Awake()
    {
        for (int i = 0; i < 3; ++i)
        {
            GetEndTransform((TrackLane)i);
        }
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Sideways offset of a lane in the kit's local x.
    /// </summary>
    public float LaneOffset(TrackLane lane)
    {
        return laneWidth * (1 - (int)lane);
    }

    //--------------------------------------------------------------------

    public float GetLength(TrackLane lane)
    {
        return GetSpline(lane).length;
    }

    //--------------------------------------------------------------------

    public Spline GetSpline(TrackLane lane)
    {
        if (splines == null)
        {
            splines = new Spline[3];
            for (int i = 0; i < 3; ++i)
            {
                float x = LaneOffset((TrackLane)i);
                splines[i] = new Spline(transform, new Vector3[] { new Vector3(x, 0.0f, 0.0f), new Vector3(x, 0.0f, -length) });
            }
        }

        return splines[(int)lane];
    }

    //--------------------------------------------------------------------

    public Vector3 GetSplinePosition(float param, SplineParamType paramType, TrackLane lane)
    {
        var spline = GetSpline(lane);
        return spline.GetPosition(ToDistance(spline, param, paramType));
    }

    //--------------------------------------------------------------------

    public Quaternion GetSplineRotation(float param, SplineParamType paramType, TrackLane lane)
    {
        var spline = GetSpline(lane);
        return spline.GetRotation(ToDistance(spline, param, paramType));
    }

    //--------------------------------------------------------------------

    public float GetSplineNodeDistance(TrackLane lane, SplineNode node, SplineParamType paramType)
    {
        var spline = GetSpline(lane);
        float distance = spline.GetClosestDistance(node.transform.position);

        if (paramType == SplineParamType.Normalized)
        {
            return spline.ConvertDistanceToNormalizedParameter(distance);
        }

        return distance;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The child at the end of a lane, facing on along the track; made here if the prefab has none.
    /// </summary>
    public Transform GetEndTransform(TrackLane lane)
    {
        string endName = "End_" + lane;
        Transform end = transform.Find(endName);

        if (end == null)
        {
            end = new GameObject(endName).transform;
            end.SetParent(transform, false);
            end.localPosition = new Vector3(LaneOffset(lane), 0.0f, -length);
            end.localRotation = Quaternion.identity;
        }

        return end;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Clears the links to the rest of the track before the kit goes back to its pool.
    /// </summary>
    public void OnDestruction()
    {
        chunk = null;
        nextKit = null;
        previousKit = null;
        isJunctionResolved = false;
    }

    //--------------------------------------------------------------------

    private float ToDistance(Spline spline, float param, SplineParamType paramType)
    {
        if (paramType == SplineParamType.Normalized)
        {
            return spline.ConvertNormalizedParameterToDistance(param);
        }

        return param;
    }

    //--------------------------------------------------------------------
}
