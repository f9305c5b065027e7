/*
 * Hides the whole tutorial overlay object when its out animation reports completion.
 */
using UnityEngine;

public class TutorialScreenAnimationResponder : MonoBehaviour {
	public TutorialScreens tutorials;

	public void OutAnimationComplete() {
		tutorials.gameObject.SetActive(false);
	}
}
