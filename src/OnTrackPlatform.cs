using System;
using UnityEngine;

/// <summary>
/// A solid object on the track: an obstacle to jump or slide past, a destructible block, or a
/// platform to run along when heightOffset is above zero.
/// </summary>
public class OnTrackPlatform : TrackObject
{
    [Flags]
    public enum InteractionTypes
    {
        None = 0,
        CanJump = 1,
        CanSlide = 2,
    }

    public InteractionTypes interactionTypes;

    // above zero, projectiles can destroy the object
    public int health;

    // above zero, the player can run on top of the object
    public float heightOffset;
    public float platformLength;

    public GameObject artContainer;

    [Header("PFX")]
    public GameObject damagePFXPrefab;
    [HideInInspector]
    public GameObject damagePFXInstance;
    public GameObject destructionPFXPrefab;
    [HideInInspector]
    public GameObject destructionPFXInstance;

    //--------------------------------------------------------------------

    public virtual void Update()
    {
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Takes damage from a projectile. Returns true when this destroyed the object.
    /// </summary>
    public virtual bool OnHitByProjectile(int damage)
    {
        if (health <= 0)
        {
            return false;
        }

        health -= damage;

        if (health > 0)
        {
            if (damagePFXInstance == null)
            {
                damagePFXInstance = PFXPool.Get(damagePFXPrefab, gameObject);
            }
            PFXPool.Play(damagePFXInstance);

            return false;
        }

        // The explosion is left on the chunk, so it plays on after the object is gone.
        if (destructionPFXInstance == null)
        {
            destructionPFXInstance = PFXPool.Get(destructionPFXPrefab, trackChunk.gameObject);
        }
        destructionPFXInstance.transform.position = transform.position;
        PFXPool.Play(destructionPFXInstance);

        trackChunk.RemoveTrackObject(this);
        OnDestroyTrackObject();

        return true;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The extra ground height this object gives in a lane at a distance along its kit.
    /// </summary>
    public float CalculateHeightOffset(TrackLane lane, float distance)
    {
        int laneIndex = (int)lane;

        if (presentInLane[laneIndex]
            && distance >= distanceInLane[laneIndex]
            && distance <= distanceInLane[laneIndex] + platformLength)
        {
            return heightOffset;
        }

        return 0.0f;
    }

    //--------------------------------------------------------------------
}
