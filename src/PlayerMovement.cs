using UnityEngine;

//--------------------------------------------------------------------
// Runs the player along the track's kits: lanes, jumps, slides and
// what the player meets on the way
//--------------------------------------------------------------------

/// <summary>
/// On the player object. The player stays at the world origin and the track is moved under it, so
/// position is in that frame: x is the sideways offset from the middle lane (Left positive), y the
/// height of the player, z zero.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    public float jumpDuration = 0.8f;
    public float jumpHeight = 2.5f;
    public float slideDuration = 0.8f;
    public float laneChangeDuration = 0.2f;

    [HideInInspector]
    public Vector3 position;
    [HideInInspector]
    public float groundHeight;
    [HideInInspector]
    public bool isJumping;
    [HideInInspector]
    public bool isSliding;
    // Sideways offset on top of the lane, as the grapple swing moves the player.
    [HideInInspector]
    public float additionalHorizontalOffset;
    [HideInInspector]
    public FollowCameraController followCameraController;

    private Player player;
    private Track track;
    private PowerUpAreaTransition areaTransition;

    // Track objects up to this distance on the current kit have been met already.
    private float checkedKitDistance;

    private float jumpElapsed;
    private float slideElapsed;

    private bool isChangingLanes;
    private float laneChangeElapsed;
    private float laneChangeStartOffset;

    private bool isHeightOverridden;
    private float overriddenHeight;

    //--------------------------------------------------------------------

    void Awake()
    {
        player = GetComponent<Player>();
        areaTransition = GetComponent<PowerUpAreaTransition>();
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Puts the player at the start of the track's first kit, in the middle lane. Called by the
    /// track once its kits are linked, at launch and after each area transition.
    /// </summary>
    public void Reset(Track track, bool isGameLaunch)
    {
        this.track = track;

        player.currentKit = track.firstKit;
        player.kitDistance = 0.0f;
        player.lane = TrackLane.Middle;
        checkedKitDistance = 0.0f;

        isJumping = false;
        isSliding = false;
        isChangingLanes = false;
        isHeightOverridden = false;
        additionalHorizontalOffset = 0.0f;

        position = Vector3.zero;
        groundHeight = 0.0f;
        player.forward = player.currentKit.GetSplineRotation(0.0f, SplineParamType.Distance, player.lane) * Vector3.forward;
        transform.localPosition = Vector3.zero;
        transform.rotation = Quaternion.LookRotation(player.forward);

        // A bought headstart starts the run in the vehicle.
        if (isGameLaunch && PlayerSaveData.IsHeadstartActive())
        {
            player.StartPowerUp(PowerUpType.Vehicle);
        }
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Moves on to the next kit, keeping the distance already run past the end of this one.
    /// </summary>
    public void AdvanceKits()
    {
        float length = player.currentKit.GetLength(player.lane);

        player.kitDistance -= length;
        checkedKitDistance -= length;
        player.currentKit = player.currentKit.nextKit;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Sets the height for this frame instead of the ground and jump height (the grapple swing).
    /// </summary>
    public void OverrideHeight(float height)
    {
        isHeightOverridden = true;
        overriddenHeight = height;

        position.y = height;
        transform.localPosition = new Vector3(0.0f, height, 0.0f);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Starts a jump. A forced jump starts again even while already in the air.
    /// </summary>
    public void StartJump(bool force)
    {
        if (!CanPerform(PowerUp.Flags.CanJump) || !CanLeaveGround())
        {
            return;
        }

        if (isJumping && !force)
        {
            return;
        }

        isSliding = false;
        isJumping = true;
        jumpElapsed = 0.0f;

        player.character.animator.SetTrigger("Jump");
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Starts a slide; a jump in progress is dropped to the ground.
    /// </summary>
    public void StartSlide()
    {
        if (!CanPerform(PowerUp.Flags.CanSlide) || !CanLeaveGround())
        {
            return;
        }

        CancelJump();
        isSliding = true;
        slideElapsed = 0.0f;

        player.character.animator.SetTrigger("Slide");
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Moves one lane left or right; nothing happens at the edge of the track.
    /// </summary>
    public void ChangeLanes(bool moveLeft)
    {
        if (!CanPerform(PowerUp.Flags.CanChangeLanes))
        {
            return;
        }

        int targetLane = (int)player.lane + (moveLeft ? -1 : 1);
        if (targetLane < (int)TrackLane.Left || targetLane > (int)TrackLane.Right)
        {
            return;
        }

        TrackKit kit = player.currentKit;
        laneChangeStartOffset = CurrentLaneOffset();

        // Distances are per lane, so they are carried over in proportion to the lane lengths.
        float lengthRatio = kit.GetLength((TrackLane)targetLane) / kit.GetLength(player.lane);
        player.kitDistance *= lengthRatio;
        checkedKitDistance *= lengthRatio;

        player.lane = (TrackLane)targetLane;
        isChangingLanes = true;
        laneChangeElapsed = 0.0f;

        player.OnChangeLanes(moveLeft);
    }

    //--------------------------------------------------------------------

    public void CancelJump()
    {
        isJumping = false;
        jumpElapsed = 0.0f;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Clears jumps, slides and lane changes, so a revived player starts running on the ground.
    /// </summary>
    public void OnRevive()
    {
        CancelJump();
        isSliding = false;
        isChangingLanes = false;
        isHeightOverridden = false;
        additionalHorizontalOffset = 0.0f;
    }

    //--------------------------------------------------------------------

    void Update()
    {
        if (track == null || player.currentKit == null || !player.alive || player.isPaused)
        {
            return;
        }

        if (areaTransition.isPlayingCutscene)
        {
            return;
        }

        // Track time: the world and the player stop together while it is frozen.
        float deltaTime = Track.deltaTime;

        player.speed = track.CurrentDifficultySpeed() * player.SpeedMultiplier();
        float travelled = player.speed * deltaTime;
        player.kitDistance += travelled;

        UpdateActions(deltaTime);
        UpdatePosition();
        MeetTrackObjects();

        player.AddDistance(travelled);
    }

    //--------------------------------------------------------------------

    private void UpdateActions(float deltaTime)
    {
        if (isJumping)
        {
            jumpElapsed += deltaTime;
            if (jumpElapsed >= jumpDuration)
            {
                CancelJump();
            }
        }

        if (isSliding)
        {
            slideElapsed += deltaTime;
            if (slideElapsed >= slideDuration)
            {
                isSliding = false;
            }
        }

        if (isChangingLanes)
        {
            laneChangeElapsed += deltaTime;
            if (laneChangeElapsed >= laneChangeDuration)
            {
                isChangingLanes = false;
            }
        }
    }

    //--------------------------------------------------------------------

    private void UpdatePosition()
    {
        TrackKit kit = player.currentKit;

        groundHeight = track.CalculateGroundHeight(kit, player.lane, player.kitDistance);

        float height;
        if (isHeightOverridden)
        {
            height = overriddenHeight;
            isHeightOverridden = false;
        }
        else
        {
            // A parabola from the ground up to jumpHeight and back over jumpDuration.
            float jumpOffset = 0.0f;
            if (isJumping)
            {
                float t = jumpElapsed / jumpDuration;
                jumpOffset = 4.0f * jumpHeight * t * (1.0f - t);
            }
            height = groundHeight + jumpOffset;
        }

        position = new Vector3(CurrentLaneOffset() + additionalHorizontalOffset, height, 0.0f);

        player.forward = kit.GetSplineRotation(player.kitDistance, SplineParamType.Distance, player.lane) * Vector3.forward;
        transform.localPosition = new Vector3(0.0f, height, 0.0f);
        transform.rotation = Quaternion.LookRotation(player.forward);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Sideways offset of the player's lane from the middle lane, blended while changing lanes.
    /// </summary>
    private float CurrentLaneOffset()
    {
        float offset = LaneOffset(player.currentKit, player.lane, player.kitDistance);

        if (isChangingLanes)
        {
            float t = Mathf.SmoothStep(0.0f, 1.0f, laneChangeElapsed / laneChangeDuration);
            offset = Mathf.Lerp(laneChangeStartOffset, offset, t);
        }

        return offset;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Offset of the middle lane from a lane along the track's right axis, so the Left lane is
    /// positive: the track puts the middle lane's point less this x along that axis at the origin.
    /// </summary>
    private float LaneOffset(TrackKit kit, TrackLane lane, float distance)
    {
        float normalized = kit.GetSpline(lane).ConvertDistanceToNormalizedParameter(distance);

        Vector3 lanePosition = kit.GetSplinePosition(normalized, SplineParamType.Normalized, lane);
        Vector3 middlePosition = kit.GetSplinePosition(normalized, SplineParamType.Normalized, TrackLane.Middle);
        Vector3 axis = kit.GetSplineRotation(normalized, SplineParamType.Normalized, TrackLane.Middle) * Vector3.right;

        return Vector3.Dot(middlePosition - lanePosition, axis);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Everything on the current kit in the player's lane whose distance was passed this frame:
    /// pickups are collected, obstacles are jumped, slid past or hit. Raised platforms only lift
    /// the ground (Track.CalculateGroundHeight).
    /// </summary>
    private void MeetTrackObjects()
    {
        TrackKit kit = player.currentKit;
        float from = checkedKitDistance;
        float to = player.kitDistance;
        checkedKitDistance = to;

        if (kit.chunk == null || kit.chunk.trackObjects == null)
        {
            return;
        }

        int laneIndex = (int)player.lane;
        var trackObjects = kit.chunk.trackObjects;

        // Indexed, as hits can add, remove or null entries of the list.
        for (int i = 0; i < trackObjects.Count && player.alive; ++i)
        {
            TrackObject trackObject = trackObjects[i];

            if (trackObject == null || !trackObject.gameObject.activeSelf || trackObject.trackKit != kit)
            {
                continue;
            }

            if (!trackObject.presentInLane[laneIndex])
            {
                continue;
            }

            float distance = trackObject.distanceInLane[laneIndex];
            if (distance <= from || distance > to)
            {
                continue;
            }

            OnTrackPickup pickup = trackObject as OnTrackPickup;
            if (pickup != null)
            {
                player.CollectPickup(pickup);
                continue;
            }

            OnTrackPlatform platform = trackObject as OnTrackPlatform;
            if (platform == null || platform.heightOffset > 0.0f)
            {
                continue;
            }

            // Its art hidden, the object is gone (a beaten boss minion stays on its chunk).
            if (platform.artContainer != null && !platform.artContainer.activeSelf)
            {
                continue;
            }

            // The grapple carries the player over everything.
            if (player.IsUsingPowerUp(PowerUpType.GrappleBeam))
            {
                continue;
            }

            bool avoided = (isJumping && (platform.interactionTypes & OnTrackPlatform.InteractionTypes.CanJump) != 0)
                        || (isSliding && (platform.interactionTypes & OnTrackPlatform.InteractionTypes.CanSlide) != 0);

            player.OnCollisionWithOnTrackObject(platform, avoided);
        }
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// While the tutorial runs, only the actions it lets through are allowed.
    /// </summary>
    private bool CanPerform(PowerUp.Flags action)
    {
        PowerUp tutorial = player.GetPowerUp(PowerUpType.Tutorial);

        return !(tutorial != null && tutorial.isActive && (tutorial.flags & action) == 0);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The vehicle stays on the ground, and the grapple sets the height itself.
    /// </summary>
    private bool CanLeaveGround()
    {
        return !player.IsUsingPowerUp(PowerUpType.Vehicle) && !player.IsUsingPowerUp(PowerUpType.GrappleBeam);
    }

    //--------------------------------------------------------------------
}
