/*
 * Animated popup with no text of its own: Show activates it and plays "In", Hide plays "Out", and
 * HideAnimationComplete finally deactivates it.
 */
using UnityEngine;

public class PopupNeedCoins : MonoBehaviour {

    public Animator animator;

    public void Show()
    {
        gameObject.SetActive(true);
        animator.SetTrigger("In");
    }

    public void Hide()
    {
        animator.SetTrigger("Out");
    }

    public void HideAnimationComplete()
    {
        gameObject.SetActive(false);
    }
}
