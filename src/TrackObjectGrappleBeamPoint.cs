using UnityEngine;

/// <summary>
/// A point above a chunk that the player can tap to grapple from. It registers a tap target with
/// the track, which is live while the point is ahead of the player and within reach.
/// </summary>
public class TrackObjectGrappleBeamPoint : MonoBehaviour
{
    // where the fall after the swing lands
    public TriggerVolume destinationVolume;

    // how far ahead of the player the point can be tapped
    public float activationDistance = 40.0f;

    private TrackChunk_New chunk;
    private Track track;
    private TrackInteractionPoint interactionPoint;
    private bool hasBeenUsed;

    //--------------------------------------------------------------------

    void Start()
    {
        // The chunk's track is set straight after the chunk is made, so it is known by Start.
        chunk = GetComponentInParent<TrackChunk_New>();
        track = chunk.track;

        interactionPoint = new TrackInteractionPoint(gameObject, OnTapped);
        track.AddInteractionPoint(interactionPoint);
    }

    //--------------------------------------------------------------------

    void OnDestroy()
    {
        if (interactionPoint != null && track != null)
        {
            track.RemoveInteractionPoint(interactionPoint);
        }
    }

    //--------------------------------------------------------------------

    void Update()
    {
        if (interactionPoint == null)
        {
            return;
        }

        // The track moves past the player, so the point comes toward the player along +z.
        float distanceAhead = track.player.transform.position.z - transform.position.z;
        interactionPoint.isCurrentlyActive = !hasBeenUsed && distanceAhead > 0.0f && distanceAhead <= activationDistance;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Where the beam attaches for a player in a lane: over that lane, at the point's height.
    /// </summary>
    public Vector3 AttachmentPointWorldSpace(TrackLane lane)
    {
        var kit = GetComponentInParent<TrackChunk_New>().kitInstance;
        return transform.position + kit.transform.right * kit.LaneOffset(lane);
    }

    //--------------------------------------------------------------------

    private void OnTapped(TrackInteractionPoint point)
    {
        hasBeenUsed = true;
        interactionPoint.isCurrentlyActive = false;
        track.player.BeginGrapple(this);
    }

    //--------------------------------------------------------------------
}
