using UnityEngine;

/// <summary>
/// Base of every object placed on the track. Once initialised on a chunk it knows its kit, which
/// lanes it stands in and how far along the kit it sits in each of them.
/// </summary>
public class TrackObject : MonoBehaviour
{
    [HideInInspector]
    public TrackChunk_New trackChunk;
    [HideInInspector]
    public TrackKit trackKit;
    [HideInInspector]
    public bool[] presentInLane = new bool[3];
    [HideInInspector]
    public float[] distanceInLane = new float[3];

    //--------------------------------------------------------------------

    /// <summary>
    /// A chunk made this object from prefab in the editor; nothing here needs the prefab.
    /// </summary>
    public void OnCreation(GameObject prefab)
    {
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Attaches the object to a chunk's kit: it stands in a lane when its kit-local x lies within
    /// half a lane of that lane, and its distance is how far it sits along the kit's -z.
    /// </summary>
    public void OnInitialised(TrackChunk_New chunk)
    {
        trackChunk = chunk;
        trackKit = chunk.kitInstance;

        Vector3 localPosition = trackKit.transform.InverseTransformPoint(transform.position);

        for (int i = 0; i < 3; ++i)
        {
            float laneOffset = trackKit.LaneOffset((TrackLane)i);
            presentInLane[i] = Mathf.Abs(localPosition.x - laneOffset) < trackKit.laneWidth * 0.5f;
            distanceInLane[i] = -localPosition.z;
        }
    }

    //--------------------------------------------------------------------

    public void OnPause(bool pause)
    {
        UnityUtil.PauseObject(gameObject, pause);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Takes the object off the track for good. Its chunk and kit stay set until it is gone at the
    /// end of the frame, as its Update may still run in this one (a boss minion follows its kit).
    /// </summary>
    public virtual void OnDestroyTrackObject()
    {
        Destroy(gameObject);
    }

    //--------------------------------------------------------------------
}
