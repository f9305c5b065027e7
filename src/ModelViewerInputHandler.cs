/*
 * Orbits a camera around a focus object using two angles and a distance, driven by one-finger
 * touch or mouse drags, and blends between named camera profiles. OnEnable borrows the shared
 * model-viewer cameras and remembers the rotating camera's pose, which OnDisable puts back. Each
 * Update either advances a profile blend or reads input, then places the camera at the focus plus
 * the spherical offset and aims it at the focus. Nothing moves until a profile is set through one
 * of the SetCameraProfile overloads, since Update returns while the current profile is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelViewerInputHandler : MonoBehaviour
{
    /// <summary>
    /// Limits and starting values for one view: theta is the angle down from the world up axis and
    /// phi the angle around it, both in degrees, and zoom is the distance from the focus node.
    /// </summary>
    [System.Serializable]
    public class CameraProfile
    {
        public enum Type
        {
            ToyViewerBox,
            ToyViewerModel,
            VehicleChassis,
            VehicleWeapon,
            VehicleWheels,
            VehicleHood
        }

        public Type type;
        public GameObject focusNode;
        public float minPhi;
        public float minTheta = 72.0f;
        public float maxTheta = 92.0f;
        public float initialTheta = 88.0f;
        public float maxPhi = 360.0f;
        public float initialPhi = 270.0f;

        public float minZoom = 10.0f;
        public float maxZoom = 18.0f;
        public float initialZoom = 14.0f;

        /// <summary>
        /// When true, phi wraps around within [minPhi, maxPhi]; when false it is clamped to that
        /// range.
        /// </summary>
        public bool wrapPhi = true;
    }

	public Camera rotatingCamera;
    public Camera uiCamera;

    public GameObject touchRegion;
    
	
	public float thetaSpeed = 10.0f;
    public float phiSpeed = 10.0f;
    public float zoomSpeed = 1.0f;

    /// <summary>
    /// Seconds a non-snapping profile change takes; interpolationElapsedTime counts up to it.
    /// </summary>
    public float changeProfileInterpolationTime = 1.0f;
    float interpolationElapsedTime = 0.0f;
    bool isInterpolating = false;

	public List<CameraProfile> cameraProfiles;

    public bool lockInput;

    /// <summary>
    /// Pose of the rotating camera when this component was enabled, restored on disable so the
    /// shared camera is left as it was found.
    /// </summary>
    Vector3 cachedCameraPosition;
    Quaternion cachedCameraRotation;

    CameraProfile currentProfile;

    float currentTheta;
    float currentPhi;
    float currentZoom;

    /// <summary>
    /// Angles, zoom and focus captured at the start of a drag or a profile blend; both are computed
    /// from these values rather than accumulated frame by frame.
    /// </summary>
    float startTheta;
    float startPhi;
    float startZoom;
    Vector3 startFocusPosition;
    /// <summary>
    /// Index 0 holds the first finger that landed inside the touch region; index 1 is read by the
    /// two-finger zoom branch.
    /// </summary>
    Vector2[] initialTouchPosition = new Vector2[2];
    /// <summary>
    /// -1 marks a slot with no finger.
    /// </summary>
    int[] trackedFingerIds = new int[] { -1, -1 };
    int touchesTracked = 0;

    Vector3 initialMousePosition;
    bool mouseDown;

    void OnEnable()
    {
        rotatingCamera = LegoBatmanUI.GetModelViewerRotatingCamera();
        uiCamera = LegoBatmanUI.GetModelViewerUICamera();

        if (rotatingCamera != null)
        {
            rotatingCamera.gameObject.SetActive(true);
            cachedCameraPosition = rotatingCamera.transform.position;
            cachedCameraRotation = rotatingCamera.transform.rotation;
        }
    }

    void OnDisable()
    {
        if(rotatingCamera != null)
        {
            rotatingCamera.gameObject.SetActive(false);
            rotatingCamera.transform.position = cachedCameraPosition;
            rotatingCamera.transform.rotation = cachedCameraRotation;
        }
        
    }
	
	void Update ()
    {
        if (rotatingCamera == null || currentProfile == null)
            return;

        // Read every frame, so a focus node that moves carries the camera with it.
        Vector3 focusPosition = currentProfile.focusNode.transform.position;
        if (isInterpolating)
        {
            interpolationElapsedTime += Time.deltaTime;
            // Example: with a 1 second blend, 0.5 s elapsed gives progress 0.5 and SmoothStep of
            // 0.5 is 0.5, so the camera sits halfway; SmoothStep eases the motion in and out near
            // both ends.
            float progress = Mathf.Clamp01(interpolationElapsedTime / changeProfileInterpolationTime);

            float interpolatedValue = Mathf.SmoothStep(0.0f, 1.0f, progress);
            // Blends from the focus captured when the change began toward the new profile's live
            // focus position.
            focusPosition = Vector3.Lerp(startFocusPosition, focusPosition, interpolatedValue);
            currentPhi = Mathf.Lerp(startPhi, currentProfile.initialPhi, interpolatedValue);
            currentTheta = Mathf.Lerp(startTheta, currentProfile.initialTheta, interpolatedValue);
            currentZoom = Mathf.Lerp(startZoom, currentProfile.initialZoom, interpolatedValue);

            // The frame that reaches the full time has already applied the exact target values;
            // input is read again from the next frame.
            isInterpolating = interpolationElapsedTime < changeProfileInterpolationTime;
        }
        else
        {
            // Input is ignored while a blend runs, and the mouse is read only on frames where the
            // touch path reports no hit.
            if (UpdateTouch() == false)
            {
                UpdateMouse();
            }
        }

        // Example: zoom 14, theta 88 and phi 270 put the camera about 14 units along -Z from the
        // focus and about 0.5 above it.
        rotatingCamera.transform.position = focusPosition + SphericalToCartesian(currentZoom, currentTheta, currentPhi);
        rotatingCamera.transform.LookAt(focusPosition);
    }

    void UpdateMouse()
    {
        if (lockInput)
            return;

        // A drag only counts if the press began inside the touch region; otherwise mouseDown stays
        // false until the next press.
        if (mouseDown)
        {
            if (Input.GetMouseButton(0))
            {
                // The offset is from the press point, not from the last frame, so rotation is
                // absolute relative to the start angles.
                Vector3 delta = Input.mousePosition - initialMousePosition;
                UpdateCameraRotation(delta.x, delta.y);
            }
            else
            {
                mouseDown = false;
            }
        }
        else
        {
            if(Input.GetMouseButtonDown(0))
            {
                initialMousePosition = Input.mousePosition;
                mouseDown = TestInputRegion(initialMousePosition);

                // Start values are captured on every press, even one outside the region, but only
                // used once a drag is active.
                startPhi = currentPhi;
                startTheta = currentTheta;
                startZoom = currentZoom;
            }
        }

        // Even though the mouse (for now) doesn't play a dual role as the touch input, safely clamp the zoom
        currentZoom = Mathf.Clamp(currentZoom, currentProfile.minZoom, currentProfile.maxZoom);
    }

    bool UpdateTouch()
    {
        // Returning false lets Update fall through to the mouse path.
        if (lockInput)
            return false;

        bool inputHit = false;
        // Only a touch that begins inside the region while nothing is tracked is taken; other new
        // touches are ignored.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                if(TestInputRegion(touch.position))
                {
                    if (touchesTracked == 0)
                    {
                        initialTouchPosition[0] = touch.position;
                        trackedFingerIds[0] = touch.fingerId;
                        touchesTracked = 1;

                        startPhi = currentPhi;
                        startTheta = currentTheta;
                        startZoom = currentZoom;

                        inputHit = true;
                    }
                }
            }
        }

        if(touchesTracked == 1)
        {
            // A finger that has left the list reads as canceled, so lifting it ends tracking even
            // if no Ended phase is seen.
            Touch firstTouch = GetTouchByFingerId(trackedFingerIds[0]);
            if (firstTouch.phase == TouchPhase.Moved)
            {
                Vector2 delta = firstTouch.position - initialTouchPosition[0];
                UpdateCameraRotation(delta.x, delta.y);

                if (firstTouch.fingerId == 0)
                {
                    inputHit = true;
                }
            }
            else if (firstTouch.phase == TouchPhase.Ended || firstTouch.phase == TouchPhase.Canceled)
            {
                touchesTracked = 0;
            }
        }
        else if(touchesTracked == 2)
        {
            Touch firstTouch = GetTouchByFingerId(trackedFingerIds[0]);
            Touch secondTouch = GetTouchByFingerId(trackedFingerIds[1]);
            if (firstTouch.phase == TouchPhase.Ended || firstTouch.phase == TouchPhase.Canceled ||
                secondTouch.phase == TouchPhase.Ended || secondTouch.phase == TouchPhase.Canceled)
            {
                touchesTracked = 0;
            }
            else
            {
                // Zoom follows the average vertical travel of both fingers from where they
                // started: +2 and +4 pixels raise zoom by 3 before it is clamped to the profile's
                // range.
                float zoomDeltaA = firstTouch.position.y - initialTouchPosition[0].y;
                float zoomDeltaB = secondTouch.position.y - initialTouchPosition[1].y;
                currentZoom = startZoom + 0.5f * (zoomDeltaA + zoomDeltaB);
                currentZoom = Mathf.Clamp(currentZoom, currentProfile.minZoom, currentProfile.maxZoom);
            }

            if (firstTouch.fingerId == 0 || secondTouch.fingerId == 0)
            {
                inputHit = true;
            }
        }

        return inputHit;
    }

    /// <summary>
    /// The touch of that finger, wherever it sits in the list; a finger no longer there reads as
    /// canceled.
    /// </summary>
    Touch GetTouchByFingerId(int fingerId)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).fingerId == fingerId)
                return Input.GetTouch(i);
        }

        return new Touch { fingerId = fingerId, phase = TouchPhase.Canceled };
    }

    void UpdateCameraRotation(float movementX, float movementY)
    {
        // Horizontal movement turns phi the opposite way and vertical movement raises theta.
        // Example: phiSpeed 10 and a drag 3 pixels to the right give startPhi minus 30.
        currentPhi = startPhi - movementX * phiSpeed;
        currentTheta = startTheta + movementY * thetaSpeed;

        if (currentProfile.wrapPhi)
        {
            // Wrapping shifts by whole spans: with a phi range of 0 to 360, 400 becomes 40 and -30
            // becomes 330.
            float span = currentProfile.maxPhi - currentProfile.minPhi;
            while (currentPhi > currentProfile.maxPhi)
                currentPhi -= span;

            while (currentPhi < currentProfile.minPhi)
                currentPhi += span;
        }
        else
        {
            currentPhi = Mathf.Clamp(currentPhi, currentProfile.minPhi, currentProfile.maxPhi);
        }

        // Theta is clamped in every case, keeping the camera in the profile's vertical band (72 to
        // 92 degrees by default).
        currentTheta = Mathf.Clamp(currentTheta, currentProfile.minTheta, currentProfile.maxTheta);
    }

    bool TestInputRegion(Vector3 screenPosition)
    {
        // The UI camera is passed so the screen point is mapped into the space of the touch
        // region's canvas.
        return RectTransformUtility.RectangleContainsScreenPoint(touchRegion.GetComponent<RectTransform>(), screenPosition, uiCamera);
    }

    Vector3 SphericalToCartesian(float radius, float theta, float phi)
    {
        // Theta is measured from +Y and phi turns around Y from +X toward +Z: theta 90 and phi 0
        // give (radius, 0, 0), and theta 0 points straight up.
        float thetaRad = theta * Mathf.Deg2Rad;
        float phiRad = phi * Mathf.Deg2Rad;

        return radius * new Vector3(
	    Mathf.Sin(thetaRad) * Mathf.Cos(phiRad),
	    Mathf.Cos(thetaRad),
	    Mathf.Sin(thetaRad) * Mathf.Sin(phiRad)
	);
    }

    CameraProfile GetCameraProfile(CameraProfile.Type type)
    {
        // Returns the first profile with a matching type, or null when none matches.
        for(int i = 0; i < cameraProfiles.Count; i++)
        {
            if (cameraProfiles[i].type == type)
                return cameraProfiles[i];
        }

        return null;
    }

    public void SetCameraProfile(VehiclePart.Type partType, bool snap)
    {
        // Maps vehicle part kinds onto their camera profiles; any other part type leaves the
        // camera unchanged.
        switch (partType)
        {
            case VehiclePart.Type.Chassis: SetCameraProfile(CameraProfile.Type.VehicleChassis, snap); break;
            case VehiclePart.Type.Hood: SetCameraProfile(CameraProfile.Type.VehicleHood, snap); break;
            case VehiclePart.Type.Weapon: SetCameraProfile(CameraProfile.Type.VehicleWeapon, snap); break;
            case VehiclePart.Type.Wheel: SetCameraProfile(CameraProfile.Type.VehicleWheels, snap); break;
            default: break;
        }
    }

    public void SetCameraProfile(CameraProfile.Type profileType, bool snap)
    {
        // With no current profile there is nothing to blend from, so the first profile always
        // snaps. A type with no profile leaves the angles as they were but still stops any blend.
        if(currentProfile == null || snap)
        {
            currentProfile = GetCameraProfile(profileType);
            if(currentProfile != null)
            {
                currentZoom = currentProfile.initialZoom;
                currentTheta = currentProfile.initialTheta;
                currentPhi = currentProfile.initialPhi;
            }
            
            isInterpolating = false;
        }
        else if(currentProfile.type != profileType)
        {
            // The current angles and focus become the blend's starting point; Update then eases
            // them toward the new profile's initial values. Asking for the type already in use
            // without snap falls through and changes nothing.
            startZoom = currentZoom;
            startTheta = currentTheta;
            startPhi = currentPhi;
            startFocusPosition = currentProfile.focusNode.transform.position;

            isInterpolating = true;
            interpolationElapsedTime = 0.0f;

            currentProfile = GetCameraProfile(profileType);
        }
    }

    /// <summary>
    /// Takes the profile object directly; unlike the type-based overload, a non-snap call blends
    /// even when the profile is the current one. Null is ignored.
    /// </summary>
    public void SetCameraProfile(CameraProfile profile, bool snap)
    {
        if (profile == null)
            return;

        if(snap)
        {
            currentProfile = profile;
            currentZoom = currentProfile.initialZoom;
            currentTheta = currentProfile.initialTheta;
            currentPhi = currentProfile.initialPhi;
            isInterpolating = false;
        }
        else
        {
            startZoom = currentZoom;
            startTheta = currentTheta;
            startPhi = currentPhi;
            startFocusPosition = currentProfile.focusNode.transform.position;

            isInterpolating = true;
            interpolationElapsedTime = 0.0f;

            currentProfile = profile;
        }
    }
}
