/*
 * Relays four parameterless calls on this object to the linked BossPenguin's lane-change,
 * throw-release, throw-end and intro handlers; penguin must be assigned before any of them fires.
 */
using UnityEngine;

public class BossPenguinAnimationResponder : MonoBehaviour
{
    public BossPenguin penguin;
    
    public void LaneSwapComplete()
    {
        this.penguin.OnLaneChangeAnimationComplete();
    }

    public void ThrowObject()
    {
        this.penguin.OnThrowAnimationEvent();
    }

    public void ThrowAnimationComplete()
    {
        this.penguin.OnThrowAnimationComplete();
    }

    public void IntroAnimationComplete()
    {
        this.penguin.OnIntroAnimationComplete();
    }
}
