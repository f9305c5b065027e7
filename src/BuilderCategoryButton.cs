using UnityEngine;

/// <summary>
/// A part category button of the builder with its push notification icon.
/// </summary>
[System.Serializable]
public class BuilderCategoryButton
{
	public GameObject button;
	public GameObject pushNotification;
}
