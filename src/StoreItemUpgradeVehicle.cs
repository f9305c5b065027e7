/*
 * Drives one store row for an unlocked vehicle part. Initialise picks a cost table by the part's
 * rarity, draws the name, icon, stat and price, and clears the part's store notification.
 * UpgradeButtonPressed spends coins, increments the saved part level and redraws with a transition
 * trigger. The StoreScreen passed in is asked to refresh its tab badges when a notification is
 * cleared. The count of upgradeLevels objects sets the top level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreItemUpgradeVehicle : MonoBehaviour
{
	/// <summary>
	/// The owning screen; it is needed to recount tab badges after this part's badge is cleared.
	/// </summary>
	private StoreScreen storeScreen;
	private VehiclePart vehiclePart;
	public Animator animator;
	public Text itemName;
	public Image icon;
	public GameObject purchase;
	public GameObject maxLevel;
	public Text purchaseCost;
	public Text boostDescriptionA;
	public Text boostDescriptionB;
	public List<GameObject> upgradeLevels;
	private List<int> upgradeCosts;
	public GameObject pushNotification;

	public void Initialise(StoreScreen screen, VehiclePart part)
	{
		storeScreen = screen;
		vehiclePart = part;
		switch (part.rarity)
		{
			case VehiclePart.Rarity.Rare:
				upgradeCosts = GameData.instance.rareUpgradeCosts;
				break;
			case VehiclePart.Rarity.Epic:
				upgradeCosts = GameData.instance.epicUpgradeCosts;
				break;
			// Common, and any rarity other than Rare or Epic, uses the common cost table.
			default:
				upgradeCosts = GameData.instance.commonUpgradeCosts;
				break;
		}
		boostDescriptionB.gameObject.SetActive(false);
		itemName.text = vehiclePart.DisplayName();
		icon.sprite = part.icon;
		UpdateDisplay(PlayerSaveData.VehiclePartUpgradeLevel(vehiclePart), true);
		pushNotification.SetActive(PlayerSaveData.ShowPushNotification_Store_Part(vehiclePart));
		pushNotification.SetActive(false);
		// Showing the row counts as seeing the part, so its store notification is removed from
		// save data and the screen recounts tab badges.
		if (PlayerSaveData.ShowPushNotification_Store_Part(vehiclePart))
		{
			PlayerSaveData.RemoveVehiclePartNotification_Store(vehiclePart);
			storeScreen.UpdatePushNotifications();
		}
	}

	public void UpgradeButtonPressed()
	{
		if (IsFullyUpgraded())
		{
			return;
		}
		// The price is taken at the level before the purchase.
		int upgradeCost = CalcUpgradeCost(PlayerSaveData.VehiclePartUpgradeLevel(vehiclePart));
		if (PlayerSaveData.Purchase(PlayerSaveData.CurrencyType.Coins, upgradeCost))
		{
			// The redraw uses the level after the increment; false selects the animation trigger
			// path.
			UpdateDisplay(PlayerSaveData.IncrementVehiclePartUpgradeLevel(vehiclePart), false);
			PlayerSaveData.PurchaseUpgrade();
			AudioController.Play("UI_Purchase");
		}
		else
		{
			LegoBatmanUI.ShowPopupNeedCoins();
			AudioController.Play("UI_Fail");
		}
	}

	private void UpdateDisplay(int level, bool initialDisplay)
	{
		// The stat text comes from the part's own value getters; a type outside these four leaves
		// the previous text in place.
		switch (vehiclePart.type)
		{
			case VehiclePart.Type.Chassis:
				boostDescriptionA.text = LocManager.BuildString("{number} Health.", vehiclePart.Health());
				break;
			case VehiclePart.Type.Hood:
				boostDescriptionA.text = LocManager.BuildString("{number} Swag.", vehiclePart.Swag());
				break;
			case VehiclePart.Type.Wheel:
				boostDescriptionA.text = LocManager.BuildString("{number} Speed.", vehiclePart.Speed());
				break;
			case VehiclePart.Type.Weapon:
				boostDescriptionA.text = LocManager.BuildString("{number} Damage.", vehiclePart.Damage());
				break;
		}
		// Price of the next upgrade from this level, looked up in the rarity table.
		purchaseCost.text = CalcUpgradeCost(level).ToString();
		bool fullyUpgraded = IsFullyUpgraded();
		if (initialDisplay)
		{
			animator.Play(fullyUpgraded ? "Max_Idle" : "Upgrade_Idle", 0, 0f);
		}
		else
		{
			animator.SetTrigger(fullyUpgraded ? "UpgradeMax" : "Upgrade");
		}
		UIUtil.InitialiseStarRating(upgradeLevels, level, false);
	}

	/// <summary>
	/// Same clamped lookup as the character row: a level past the table reuses the last price, and
	/// no table gives 100.
	/// </summary>
	private int CalcUpgradeCost(int level)
	{
		if (upgradeCosts != null && upgradeCosts.Count > 0)
		{
			int index = Mathf.Clamp(level, 0, upgradeCosts.Count - 1);
			return upgradeCosts[index];
		}
		else
		{
			return 100;
		}
	}

	/// <summary>
	/// The top level is the number of star objects, not the length of the cost table.
	/// </summary>
	private bool IsFullyUpgraded()
	{
		return PlayerSaveData.VehiclePartUpgradeLevel(vehiclePart) >= upgradeLevels.Count;
	}
}
