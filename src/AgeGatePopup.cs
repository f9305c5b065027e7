using UnityEngine;

/// <summary>
/// Asks the player's age; the answer decides what the age-gated buttons show.
/// </summary>
public class AgeGatePopup : MonoBehaviour {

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

    /// <summary>
    /// Deactivation waits for the Out animation to call this method.
    /// </summary>
    public void HideAnimationComplete()
    {
        gameObject.SetActive(false);
    }

    public void OnOverAgePressed()
    {
        Answer(true);
    }

    public void OnUnderAgePressed()
    {
        Answer(false);
    }

    /// <summary>
    /// The answer is saved before the buttons refresh, since they read it back.
    /// </summary>
    private void Answer(bool overAge)
    {
        PlayerSaveData.SetAgeGateAnswer(overAge);
        LegoBatmanUI.OnAgeChanged();
        Hide();
    }
}
