/*
 * Animated popup: showing activates it and fires the "In" trigger, while hiding fires "Out" and
 * leaves deactivation to HideAnimationComplete so the exit animation can play. It serves both as a
 * translated message box and as a yes/no prompt whose yes quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGeneric : MonoBehaviour {

    public Animator animator;
    public Text header;
    public Text body;

    public void Show(string header, string body)
    {
        gameObject.SetActive(true);
        animator.SetTrigger("In");
        // Header and body arrive as keys and are shown translated from the game category.
        this.header.text = LocManager.Translate(header, LocManager.Category.Game);
        this.body.text = LocManager.Translate(body, LocManager.Category.Game);
    }

    public void ShowYesNo()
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

    public void OnYesPressed()
    {
        Application.Quit();
    }

    public void OnNoPressed()
    {
        Hide();
    }
}
