/*
 * Receives the boss's animation events and forwards them to BossHarley: both end events advance
 * her state, and Attack fires a volley.
 */
using UnityEngine;

public class BossHarleyAnimationResponder : MonoBehaviour
{
    public BossHarley harley;

    public void AnimEnd() {
        harley.OnAnimationComplete();
    }

    public void HitAnimationComplete() {
        harley.OnAnimationComplete();
    }

    public void Attack() {
        harley.FireWeapon();
    }

    public void LaneSwapComplete() {
        harley.OnLaneChangeAnimationComplete();
    }
}
