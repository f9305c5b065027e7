using UnityEngine;

//--------------------------------------------------------------------
// Base of the power-ups that sit on the player object
//--------------------------------------------------------------------

public class PowerUp : MonoBehaviour
{
    /// <summary>
    /// Player actions a power-up lets through while it runs. Only the tutorial restricts actions:
    /// while it is active, an action is allowed only when its flag is set.
    /// </summary>
    [System.Flags]
    public enum Flags
    {
        None = 0,
        CanJump = 1,
        CanSlide = 2,
        CanChangeLanes = 4,
    }

    [HideInInspector]
    public Flags flags = Flags.None;
    [HideInInspector]
    public bool isActive;
    // The track speed is multiplied by the multipliers of all active power-ups.
    [HideInInspector]
    public float speedMultiplier = 1.0f;
    [HideInInspector]
    public PowerUpType type;

    //--------------------------------------------------------------------

    public virtual void Begin()
    {
        isActive = true;
    }

    //--------------------------------------------------------------------

    public virtual void End()
    {
        isActive = false;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Whether a power-up of the given type may start while this one runs. By default any other
    /// type may, and this type may not start again.
    /// </summary>
    public virtual bool CanActivate(PowerUpType type)
    {
        return type != this.type;
    }

    //--------------------------------------------------------------------

    public virtual void OnTriggerVolumeEnter(TriggerVolume volume)
    {
    }

    //--------------------------------------------------------------------

    public virtual void OnChangeLanes(bool moveLeft)
    {
    }

    //--------------------------------------------------------------------
}
