/*
 * Forwards animation events to BossIvy: animation end and seed release.
 */
using UnityEngine;

public class BossIvyAnimationResponder : MonoBehaviour
{
    public BossIvy ivy;

    public void AnimEnd() {
        ivy.OnAnimationComplete();
    }

    public void SeedsThrown() {
        ivy.SeedsThrown();
    }
}
