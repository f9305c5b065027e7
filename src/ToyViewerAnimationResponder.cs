/*
 * Forwards the SpawnModel call to the viewer's OnBoxOpenAnimationComplete.
 */
using UnityEngine;

public class ToyViewerAnimationResponder : MonoBehaviour {
	public ToyViewer viewer;

	public void SpawnModel() {
		viewer.OnBoxOpenAnimationComplete();
	}
}
