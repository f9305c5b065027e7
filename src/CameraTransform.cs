using UnityEngine;

/// <summary>
/// The camera's place and lens, written straight onto its GameObject's Transform and Camera.
/// </summary>
public class CameraTransform
{
    private Transform transform;
    private Camera camera;

    public CameraTransform(Transform transform, Camera camera)
    {
        this.transform = transform;
        this.camera = camera;
    }

    public Vector3 position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    /// <summary>
    /// Setting it turns the camera to look along it, keeping world up as up.
    /// </summary>
    public Vector3 forward
    {
        get { return transform.rotation * Vector3.forward; }
        set { transform.rotation = Quaternion.LookRotation(value); }
    }

    public Vector3 right
    {
        get { return transform.rotation * Vector3.right; }
    }

    public Vector3 up
    {
        get { return transform.rotation * Vector3.up; }
    }

    public float fieldOfView
    {
        get { return camera.fieldOfView; }
        set { camera.fieldOfView = value; }
    }

    public float nearClipPlane
    {
        get { return camera.nearClipPlane; }
        set { camera.nearClipPlane = value; }
    }

    public float farClipPlane
    {
        get { return camera.farClipPlane; }
        set { camera.farClipPlane = value; }
    }

    /// <summary>
    /// Turns the camera by angle degrees round axis through point, moving and rotating it.
    /// </summary>
    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion rotation = Quaternion.AngleAxis(angle, axis);
        transform.position = point + rotation * (transform.position - point);
        transform.rotation = rotation * transform.rotation;
    }
}
