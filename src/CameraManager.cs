using UnityEngine;

/// <summary>
/// Runs the current camera controller once a frame.
/// </summary>
public class CameraManager : MonoSingleton<CameraManager>
{
    private CameraController controller = null;

    //-----------------------------------------------------------------------------------

    public void SetController(CameraController controller)
    {
        this.controller = controller;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// A controller whose object is inactive, as the follow camera is during cutscenes and on the
    /// title screen, is not moved.
    /// </summary>
    private void Update()
    {
        if (controller != null && controller.enabled && controller.gameObject.activeInHierarchy)
        {
            controller.CameraUpdate();
        }
    }
}
