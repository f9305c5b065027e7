/// <summary>
/// Lists six camera profile values: none, character, and four grapple stages.
/// </summary>
public enum CameraProfileType
{
    None,
    Character,
    GrappleFire,
    GrapplePull,
    GrappleSwing,
    GrappleFall,
}
