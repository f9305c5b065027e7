/// <summary>
/// Picks a shake from FollowCameraController.shakeProfiles by its strength.
/// </summary>
public enum CameraShakeType
{
    Small,
    Medium,
    Large,
}
