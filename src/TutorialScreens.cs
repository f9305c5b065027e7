/*
 * Static access to a single scene instance of tutorial overlays. Awake registers the instance and
 * hides it, and each static call shows or animates one overlay through Animator triggers. Every
 * static method dereferences the instance, so the object must have woken and not yet been
 * destroyed.
 */
using UnityEngine;

public class TutorialScreens : MonoBehaviour {

	private static TutorialScreens instance;

	public enum ArrowDirection { Left, Right, Up, Down }

	public Animator swipeOverlay;
	public Animator projectileOverlayA;
	public Animator projectileOverlayB;
	public Animator grappleOverlay;
	public Animator vehicleOverlayA;
	public Animator vehicleOverlayB;
	public Animator djModeOverlay;

	void Awake() {
		instance = this;
        Hide();
	}

	void OnDestroy() {
		instance = null;
	}

    public static void Show()
    {
        instance.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        instance.gameObject.SetActive(false);
    }
	
	public static void ShowArrowTutorial(ArrowDirection direction) {
        // Trigger names are indexed by the enum value, so their order must match Left, Right, Up,
        // Down; for example, Up (2) fires "Up".
        string[] arrowTriggers = new string[] { "L", "R", "Up", "Down" };
		instance.swipeOverlay.gameObject.SetActive(true);
		instance.swipeOverlay.SetTrigger(arrowTriggers[(int)direction]);
	}

	public static void HideArrowTutorial() {
		instance.swipeOverlay.SetTrigger("Off");
	}

	public static void ToggleVehicleOverlay(bool overlayA, bool enable) {
		Animator overlay = overlayA ? instance.vehicleOverlayA : instance.vehicleOverlayB; 
		// The overlay is activated for both directions, so it is present for its out animation as
		// well.
		overlay.gameObject.SetActive(true);
		overlay.SetTrigger(enable ? "In" : "Out");
	}

	public static void ToggleProjectileOverlay(bool overlayA, bool enable) {
		Animator overlay = overlayA ? instance.projectileOverlayA : instance.projectileOverlayB; 
		overlay.gameObject.SetActive(true);
		overlay.SetTrigger(enable ? "In" : "Out");
	}

	public static void ToggleGrappleOverlay(bool enable) {
		instance.grappleOverlay.gameObject.SetActive(true);
		instance.grappleOverlay.SetTrigger(enable ? "In" : "Out");
		// Toggling the grapple overlay in either direction also records the tutorial as completed.
		PlayerSaveData.TutorialCompleted();
	}

    public static void ToggleDJModeOverlay(bool enable)
    {
		// Unlike the other toggles, this one also reactivates the root object.
		instance.gameObject.SetActive(true);
        instance.djModeOverlay.gameObject.SetActive(true);
        instance.djModeOverlay.SetTrigger(enable ? "In" : "Out");
    }
}
