using UnityEngine;

/// <summary>
/// Base of the camera behaviours that CameraManager updates. It sits on the camera's GameObject,
/// beside its Camera.
/// </summary>
public class CameraController : MonoBehaviour
{
    private CameraTransform ownCameraTransform = null;

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Made on first use over this object's Transform and Camera.
    /// </summary>
    public CameraTransform cameraTransform
    {
        get
        {
            if (ownCameraTransform == null)
            {
                ownCameraTransform = new CameraTransform(transform, GetComponent<Camera>());
            }
            return ownCameraTransform;
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Called once a frame by CameraManager while this is its controller.
    /// </summary>
    public virtual void CameraUpdate()
    {
    }
}
