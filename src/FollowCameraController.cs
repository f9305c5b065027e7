/*
 * Places the gameplay camera each frame from a named profile of offsets, angles and field of view,
 * blending between profiles over time and optionally chaining on to a follow-up profile.
 * CameraUpdate advances any blend, then builds the position from the profile, the player's
 * sideways position, a ground height that falls under gravity, and any shake offset, before aiming
 * along the player's forward and applying pitch and yaw. The camera renders nothing until the
 * first update with a nonzero time scale. Shakes are CameraShake entries that wander around zero
 * until their duration ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowCameraController : CameraController
{
    [System.Serializable]
    public class CameraProfile
    {
        public CameraProfileType type;
        public float distance;
        public float height;
        public float side;
        public float pitch;
        public float yaw;
        public float interpolationTime;
        public float fovDegrees;
        public CameraProfileType nextCamera;
    };
    
    [HideInInspector] public Player player;
    public List<CameraProfile> profiles;
    private CameraProfile currentProfile;
    private CameraProfile startProfile = new CameraProfile();
    private CameraProfile interpolationProfile = new CameraProfile();
    private CameraProfile interpolationDestination;
    private float profileInterpolationElapsed;
    private float profileInterpolationDuration;
    private bool isCameraInterpolating;

    public List<CameraShake> shakeProfiles;
    private CameraShake currentShakeProfile;

    public float moveWithPlayerPercent;
    public float fallGravity = 9.8f;
    private float lastGroundHeight;
    private float fallVelocity;

	private void Awake()
    {
        // An empty culling mask keeps this camera from rendering until CameraUpdate sets the real
        // mask.
        this.gameObject.GetComponent<Camera>().cullingMask = 0;
        this.gameObject.GetComponent<Camera>().eventMask = 0;

        MonoSingleton<CameraManager>.inst.SetController(this);
        // Clip planes are copied from the Camera component to cameraTransform, which CameraUpdate
        // drives.
        this.cameraTransform.nearClipPlane = this.gameObject.GetComponent<Camera>().nearClipPlane;
        this.cameraTransform.farClipPlane = this.gameObject.GetComponent<Camera>().farClipPlane;

        // CameraUpdate reads currentProfile, so profiles needs a Character entry for this first
        // snap to succeed.
        this.SnapToProfile(CameraProfileType.Character);
    }

    public override void CameraUpdate()
    {
        UpdateProfileInterpolation();

        if (Time.timeScale != 0f)
        {
            // Renders every layer except 10, 13 and 29.
            this.gameObject.GetComponent<Camera>().cullingMask = ~((1 << 10) | (1 << 13) | (1 << 29));
        }

        // Only the unfollowed fraction of the player's x shifts the camera, e.g.
        // moveWithPlayerPercent 0.7 with the player at x 2 moves side by -0.6.
        float notFollowedFraction = (1 - moveWithPlayerPercent);
        float side = currentProfile.side;
        side -= player.movement.position.x * notFollowedFraction;

        // The tracked height drops with accelerating speed but never below the player's ground,
        // and jumps up at once when the ground rises; e.g. gravity 9.8 and a 0.1 s step give speed
        // 0.98 and a drop of 0.098.
        this.fallVelocity += Track.deltaTime * fallGravity;
        this.lastGroundHeight -= Track.deltaTime * this.fallVelocity;
        float floorHeight = this.player.movement.groundHeight;
        if (this.lastGroundHeight <= floorHeight)
        {
            this.lastGroundHeight = floorHeight;
            this.fallVelocity = 0f;
        }

        Vector3 cameraPosition = new Vector3(side, this.lastGroundHeight + currentProfile.height, currentProfile.distance);
        Vector3 cameraForward = this.player.forward;

        if (currentShakeProfile != null)
        {
            currentShakeProfile.Update(Track.deltaTime);
            cameraPosition += currentShakeProfile.offset;
        }

        this.cameraTransform.forward = cameraForward;
        this.cameraTransform.position = cameraPosition;
        // Pitch turns about the camera's own right axis, then yaw about its new up axis.
        this.cameraTransform.RotateAround(cameraPosition, this.cameraTransform.right, currentProfile.pitch);
        this.cameraTransform.RotateAround(cameraPosition, this.cameraTransform.up, currentProfile.yaw);
        this.cameraTransform.fieldOfView = currentProfile.fovDegrees;
    }
    
    /// <summary>
    /// If several profiles share the type the last wins; with no match currentProfile is left as it
    /// was. Any blend is cancelled.
    /// </summary>
    public void SnapToProfile(CameraProfileType type)
    {
        for (int i = 0; i < profiles.Count; ++i)
        {
            if (profiles[i].type == type)
            {
                this.currentProfile = profiles[i];
            }
        }

        this.isCameraInterpolating = false;
    }

    /// <summary>
    /// Blends from the current values, including a blend already in progress, toward the requested
    /// profile; an unknown type falls back to snapping to Character.
    /// </summary>
    public void InterpolateToProfile(CameraProfileType type)
    {
        if (type == currentProfile.type)
        {
            return;
        }

        this.interpolationDestination = null;
        for (int i = 0; i < profiles.Count; ++i)
        {
            if (type == profiles[i].type)
            {
                this.interpolationDestination = profiles[i];
            }
        }

        if (this.interpolationDestination == null)
        {
            SnapToProfile(CameraProfileType.Character);
            return;
        }

        // The start is a copy of the current values, so a blend begun mid-blend starts from where
        // the camera is instead of jumping.
        this.WriteProfile(currentProfile, this.startProfile);
        this.WriteProfile(currentProfile, this.interpolationProfile);

        this.profileInterpolationElapsed = 0f;
        this.profileInterpolationDuration = this.interpolationDestination.interpolationTime;
        // currentProfile now points at the working copy, which UpdateProfileInterpolation rewrites
        // each frame.
        currentProfile = this.interpolationProfile;
        // The blend carries its destination's type, so asking for it again doesn't restart it.
        this.interpolationProfile.type = type;

        this.isCameraInterpolating = true;
    }

    private void UpdateProfileInterpolation()
    {
        // A duration of 0 completes on the first update, since elapsed is then at least 0.
        if (!this.isCameraInterpolating) return;

        this.profileInterpolationElapsed += Track.deltaTime;

        if (this.profileInterpolationElapsed >= this.profileInterpolationDuration)
        {
            currentProfile = this.interpolationDestination;
            this.isCameraInterpolating = false;
            
            if (currentProfile.nextCamera != CameraProfileType.None)
            {
                // Chains on arrival, e.g. a profile whose nextCamera is Character starts blending
                // there straight away.
                this.InterpolateToProfile(currentProfile.nextCamera);
            }
        }
        else
        {
            // t stays below 1 here because elapsed is still under the duration.
            float t = this.profileInterpolationElapsed / this.profileInterpolationDuration;
            this.interpolationProfile.distance = Mathf.Lerp(this.startProfile.distance, this.interpolationDestination.distance, t);
            this.interpolationProfile.height = Mathf.Lerp(this.startProfile.height, this.interpolationDestination.height, t);
            this.interpolationProfile.side = Mathf.Lerp(this.startProfile.side, this.interpolationDestination.side, t);
            this.interpolationProfile.pitch = Mathf.Lerp(this.startProfile.pitch, this.interpolationDestination.pitch, t);
            this.interpolationProfile.yaw = Mathf.Lerp(this.startProfile.yaw, this.interpolationDestination.yaw, t);
            this.interpolationProfile.fovDegrees = Mathf.Lerp(this.startProfile.fovDegrees, this.interpolationDestination.fovDegrees, t);
        }
    }

    /// <summary>
    /// Copies the blendable values and nextCamera; type and interpolationTime are left to the
    /// caller.
    /// </summary>
    private void WriteProfile(CameraProfile src, CameraProfile dest)
    {
        dest.distance = src.distance;
        dest.height = src.height;
        dest.side = src.side;
        dest.pitch = src.pitch;
        dest.yaw = src.yaw;
        dest.fovDegrees = src.fovDegrees;
        dest.nextCamera = src.nextCamera;
    }

    /// <summary>
    /// If several shakes share the type the last wins and is restarted; with no match the current
    /// shake is kept.
    /// </summary>
    public void StartCameraShake(CameraShakeType type)
    {
        foreach (CameraShake shakeProfile in this.shakeProfiles)
        {
            if (shakeProfile.type == type)
            {
                this.currentShakeProfile = shakeProfile;
                this.currentShakeProfile.Start();
            }
        }
    }

    public void StopCameraShake()
    {
        // The shake stays selected but inactive, with its offset zeroed.
        if (this.currentShakeProfile != null)
        {
            this.currentShakeProfile.Stop();
        }
    }
}

/// <summary>
/// Random shake offset in the XY plane that moves at speed units per second toward points magnitude
/// away from zero, choosing a new point each time it arrives.
/// </summary>
[System.Serializable]
public class CameraShake
{
    public CameraShakeType type;
    public float speed;
    public float magnitude;
    /// <summary>
    /// A negative duration means the shake runs until Stop.
    /// </summary>
    public float duration;

    private float elapsed;
    private Vector3 destination;
    private bool active;
    private bool endShake;

    public Vector3 offset { get; private set; }

    public void Start()
    {
        this.elapsed = 0f;
        this.endShake = false;
        this.active = true;
        this.offset = Vector3.zero;
        this.destination = Vector3.zero;
    }

    public void Stop()
    {
        this.offset = Vector3.zero;
        this.active = false;
    }

    public void Update(float dt)
    {
        if (!this.active)
        {
            return;
        }

        this.elapsed += dt;
        // After the duration the shake heads back to zero and turns itself off on arrival.
        if (duration >= 0f && this.elapsed >= this.duration)
        {
            this.endShake = true;
            this.destination = Vector3.zero;
        }

        // e.g. speed 10 and a 0.02 s step allow 0.2 of movement, so a destination within 0.2
        // counts as reached this step.
        float maxDelta = this.speed * dt;
        float diff = Vector3.Magnitude(this.offset - this.destination);

        if (diff <= maxDelta)
        {
            this.offset = this.destination;
            if (this.endShake)
            {
                this.active = false;
                this.offset = Vector3.zero;
            }
            else
            {
                this.destination = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f);
                this.destination = magnitude * Vector3.Normalize(this.destination);   
            }
        }
        else
        {
            Vector3 dir = this.destination - this.offset;
            this.offset += maxDelta * Vector3.Normalize(dir);
        }        
    }
}
