using UnityEngine;

public class CostumeSelectBackground : MonoBehaviour
{
	/// <summary>
	/// Items are parented here, so destroying the background also destroys all carousel items.
	/// </summary>
	public GameObject carousel;			// Where to instantiate the carousel items
}
