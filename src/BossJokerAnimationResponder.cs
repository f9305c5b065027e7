/*
 * Relays animation events from the boss model to BossJoker; the three throw events launch the
 * bombs in lanes 0, 1 and 2 of the current volley, and the others end attack, hit and death
 * phases.
 */
using UnityEngine;

public class BossJokerAnimationResponder : MonoBehaviour
{
    public BossJoker joker;

    public void AttackAnimationComplete()
    {
        joker.OnAttackAnimationComplete();
    }

    public void DeathAnimationStartFall()
    {
        joker.OnDeathAnimationStartFall();
    }

    public void LaneChangeAnimationComplete()
    {
        joker.OnLaneChangeAnimationComplete();
    }

    public void HitAnimationComplete()
    {
        joker.OnHitAnimationComplete();
    }

    public void ThrowBomb1()
    {
        joker.OnAttackAnimationEvent(0);
    }

    public void ThrowBomb2()
    {
        joker.OnAttackAnimationEvent(1);
    }

    public void ThrowBomb3()
    {
        joker.OnAttackAnimationEvent(2);
    }
}
