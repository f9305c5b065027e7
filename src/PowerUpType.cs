/// <summary>
/// The power-ups a player can run with; each is a PowerUp component on the player object.
/// </summary>
public enum PowerUpType
{
    AreaTransition,
    GrappleBeam,
    Invincibility,
    Shield,
    Tutorial,
    Vehicle,
}
