using UnityEngine;

/// <summary>
/// Something the player collects by running through it: studs, or a power-up.
/// </summary>
public class OnTrackPickup : TrackObject
{
    // Goals name these in lower case ("stud", "shield", ...), and run totals are indexed by them.
    public enum PickupType
    {
        Stud,
        Shield,
        Invincibility,
    }

    public PickupType pickupType;
    public int amount = 1;

    //--------------------------------------------------------------------

    /// <summary>
    /// Hides the pickup once taken; it stays on its chunk until the chunk goes.
    /// </summary>
    public void Collect()
    {
        gameObject.SetActive(false);
    }

    //--------------------------------------------------------------------
}
