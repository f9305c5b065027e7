using UnityEngine;

/// <summary>
/// A point along a chunk's kit that fires once when the player runs past it, in any lane: a
/// tutorial prompt, the start of a boss, or where a grapple swing lands.
/// </summary>
public class TriggerVolume : MonoBehaviour
{
    public enum Type
    {
        Tutorial_SwipeUp,
        Tutorial_SwipeDown,
        Tutorial_SwipeLeft,
        Tutorial_SwipeRight,
        Tutorial_UseProjectile,
        Tutorial_UseVehicleA,
        Tutorial_UseVehicleB,
        Tutorial_UseGrapple,
        Boss,
        GrappleDestination,
    }

    public Type type;

    private Player player;
    private TrackKit kit;
    private float kitDistance;
    private bool hasTriggered;

    //--------------------------------------------------------------------

    /// <summary>
    /// Ties the volume to the player and its kit; its distance is how far it sits along the kit.
    /// </summary>
    public void Initialise(Player player, TrackKit kit)
    {
        this.player = player;
        this.kit = kit;
        kitDistance = -kit.transform.InverseTransformPoint(transform.position).z;
        hasTriggered = false;
    }

    //--------------------------------------------------------------------

    void Update()
    {
        if (player == null || hasTriggered || player.currentKit != kit)
        {
            return;
        }

        if (player.kitDistance >= kitDistance)
        {
            hasTriggered = true;
            player.OnTriggerVolumeEnter(this);

            if (type == Type.Boss)
            {
                // A naturally triggered boss is taken from the boss order, so the type passed
                // here is not used.
                player.endlessRunner.OnTriggerBoss(default(BossDatabase.Type), true);
            }
        }
    }

    //--------------------------------------------------------------------
}
