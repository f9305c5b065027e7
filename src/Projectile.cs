using UnityEngine;

//--------------------------------------------------------------------
// The thrown batarang: flies to its target, damages it on arrival and
// is then the thrower's to throw again
//--------------------------------------------------------------------

public class Projectile : MonoBehaviour
{
    public int projectileDamage = 1;
    public float speed = 40.0f;

    private Player thrower;
    private Transform target;
    private BossInterface boss;
    private OnTrackPlatform platform;

    //--------------------------------------------------------------------

    /// <summary>
    /// Sends the projectile at a boss (boss set) or at a destructible track object (platform set).
    /// </summary>
    public void Launch(Player thrower, Transform target, BossInterface boss, OnTrackPlatform platform)
    {
        this.thrower = thrower;
        this.target = target;
        this.boss = boss;
        this.platform = platform;
        transform.LookAt(target.position);
    }

    //--------------------------------------------------------------------

    void Update()
    {
        // The target went with its chunk or its boss, or was destroyed by another hit.
        if (target == null || !target.gameObject.activeInHierarchy)
        {
            Finish();
            return;
        }

        // The target is followed every frame, since the track moves under it.
        Vector3 toTarget = target.position - transform.position;
        float step = speed * Track.deltaTime;

        if (toTarget.magnitude <= step)
        {
            transform.position = target.position;
            OnArrived();
        }
        else
        {
            transform.position = transform.position + toTarget.normalized * step;
            transform.LookAt(target.position);
        }
    }

    //--------------------------------------------------------------------

    private void OnArrived()
    {
        if (boss != null)
        {
            boss.OnHitByProjectile(this);
        }
        else if (platform.OnHitByProjectile(projectileDamage))
        {
            GoalDatabase.DestroyObstacle();
        }

        Finish();
    }

    //--------------------------------------------------------------------

    private void Finish()
    {
        thrower.OnProjectileReturned();
        Destroy(gameObject);
    }

    //--------------------------------------------------------------------
}
