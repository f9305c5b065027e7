using UnityEngine;

/// <summary>
/// Costume clicked by the user to select a character
/// </summary>
public class CostumeSelectCarouselItem : MonoBehaviour
{
	[HideInInspector]
	public CostumeSelect costumeSelect;					// Costume select manager to return to

	[HideInInspector]
	public CharacterData characterData;					// Points back to the character data that produced this object

	public GameObject modelHolder;						// Place to hold the character model
	public Animator modelAnimator;						// Animator on the model holder

	public GameObject lightPFX;							// Pfx to activate once model is unlocked
	public MaterialSwitch materialSwitch;				// Material switch containing material for locked and unlocked models

	public void Initialise(CostumeSelect costumeSelect, CharacterData characterData)
	{
		this.name = characterData.identifier;
		this.costumeSelect = costumeSelect;
		this.characterData = characterData;

		// Create model
		if (modelHolder != null)
		{
			GameObject instance = characterData.Create();
			instance.transform.SetParent(modelHolder.transform, false);

			// Kill any animators
			Animator[] animators = instance.GetComponentsInChildren<Animator>(true);
			foreach (Animator animator in animators)
			{
				// Animators are removed so the carousel models stay in their default pose.
				Destroy(animator);
			}

			// Layer
			instance.SetLayerRecursive(modelHolder);

			// Cache material
			materialSwitch.CacheMaterials(instance);
		}

		// Locked state
		if (PlayerSaveData.IsCharacterUnlocked(characterData))
		{
			lightPFX.SetActive(true);
		}
		else
		{
			// Locked characters keep the locked material until PurchaseCostume restores the cached
			// originals.
			materialSwitch.SetState(MaterialSwitch.State.Locked);
			lightPFX.SetActive(false);
		}
	}

	// Someone clicked an costume selection button
	public void OnCostumeCarouselItemSelected()
	{
		costumeSelect.OnCostumeCarouselItemSelected(characterData);
	}
}
