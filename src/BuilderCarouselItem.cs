using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A customisable option in the builder menu
/// </summary>
public class BuilderCarouselItem : MonoBehaviour
{
	/// <summary>
	/// Set by Initialise; the button callbacks rely on it, so Initialise must run before any press.
	/// </summary>
	private Builder builder;		
	private VehiclePart vehiclePart;

	public GameObject nodeActive;			// Node active when the item is equipped
	public GameObject nodeInactive;			// Node active when the item is unlocked but not equipped
	public GameObject nodeLocked;			// Node active when the item is still locked

	public Image iconActive;				// Reference to the part icon parented to active node
	public Image iconInactive;				// Reference to the part icon parented to inactive node
	public Image iconLocked;				// Reference to the part icon parented to locked node

	public GameObject pushNotification;		// Icon in the corner of the button

	public void Initialise(Builder builder, VehiclePart vehiclePart)
	{
		// Naming the object after the part id makes carousel items identifiable in the hierarchy.
		gameObject.name = vehiclePart.uuid;

		this.builder = builder;
		this.vehiclePart = vehiclePart;

		RefreshCheckmark();

		// Icon
		iconActive.sprite = vehiclePart.icon;
		iconInactive.sprite = vehiclePart.icon;
		iconLocked.sprite = vehiclePart.icon;

		// Push notification
		pushNotification.SetActive( PlayerSaveData.ShowPushNotification_Builder_Part( vehiclePart ) );
	}

	// Refresh the lock / checkmark display
	public void RefreshCheckmark()
	{
		if( PlayerSaveData.IsVehiclePartUnlocked( vehiclePart ) )
		{
			// Checkmark
			bool isEquipped = PlayerSaveData.GetEquippedVehiclePart( vehiclePart.type ) == vehiclePart;
			nodeActive.SetActive( isEquipped );
			nodeInactive.SetActive( !isEquipped );
			nodeLocked.SetActive( false );
		}
		else
		{
			// Locked
			nodeActive.SetActive( false );
			nodeInactive.SetActive( false );
			nodeLocked.SetActive( true );
		}
	}

	// Callback from button
	public void EquipButtonPressed()
	{
		// Locked parts do nothing but play the select sound; buying happens through the store.
		if( PlayerSaveData.IsVehiclePartUnlocked( vehiclePart ) )
		{
			if (PlayerSaveData.ShowPushNotification_Builder_Part(vehiclePart))
			{
				PlayerSaveData.RemoveVehiclePartNotification_Builder(vehiclePart);
			}

			builder.EquipVehiclePart(vehiclePart);
			// Cleared locally because the category icons are refreshed by the builder but this
			// item's own icon is not.
			this.pushNotification.SetActive(false);
		}

		AudioController.Play( "UI_SelectItem" );
	}
}
