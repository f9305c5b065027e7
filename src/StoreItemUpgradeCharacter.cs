/*
 * Drives one store row for a character upgrade. Initialise picks the cost table for the upgrade
 * type and draws the row. UpgradeButtonPressed charges coins, raises the saved level and redraws.
 * The level is read from PlayerSaveData on each draw and purchase rather than cached.
 * UpdateDisplay jumps to an idle animation state on the first draw and fires a transition trigger
 * after a purchase. The number of objects in upgradeLevels sets the top level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreItemUpgradeCharacter : MonoBehaviour
{
	/// <summary>
	/// Set by Initialise; every other member reads it, so Initialise must run first.
	/// </summary>
	private CharacterUpgradeType upgradeType;
	public Animator animator;
	public Text itemName;
	public GameObject batarangIcon;
	public GameObject shieldIcon;
	public GameObject magnetIcon;
	public GameObject purchase;
	public GameObject maxLevel;
	public Text purchaseCost;
	public Text boostDescriptionA;
	public Text boostDescriptionB;
	public List<GameObject> upgradeLevels;
	/// <summary>
	/// Shared cost list from GameData, indexed by current level, so entry 0 is the price of the
	/// first upgrade.
	/// </summary>
	private List<int> upgradeCosts;
	public GameObject pushNotification;

	public void Initialise(CharacterUpgradeType type)
	{
		upgradeType = type;
		switch (type)
		{
			case CharacterUpgradeType.Batarangs:
				upgradeCosts = GameData.instance.batarangUpgradeCosts;
				break;
			case CharacterUpgradeType.Magnet:
				upgradeCosts = GameData.instance.magnetUpgradeCosts;
				break;
			// Any type other than Batarangs or Magnet, Shield included, uses the shield cost
			// table.
			default:
				upgradeCosts = GameData.instance.shieldUpgradeCosts;
				break;
		}
		boostDescriptionB.gameObject.SetActive(false);
		itemName.text = LocManager.Translate(upgradeType.ToString().ToUpper(), LocManager.Category.Game);
		UpdateDisplay(PlayerSaveData.CharacterUpgradeLevel(upgradeType), true);
	}

	public void UpgradeButtonPressed()
	{
		if (IsFullyUpgraded())
		{
			return;
		}
		// The price is taken at the level before the increment; at level 2 it is upgradeCosts[2].
		int upgradeCost = CalcUpgradeCost(PlayerSaveData.CharacterUpgradeLevel(upgradeType));
		if (PlayerSaveData.Purchase(PlayerSaveData.CurrencyType.Coins, upgradeCost))
		{
			// The incremented level returned by save data drives the stars and next price; false
			// makes UpdateDisplay fire a trigger instead of jumping to an idle state.
			UpdateDisplay(PlayerSaveData.IncrementCharacterUpgradeLevel(upgradeType), false);
			PlayerSaveData.PurchaseUpgrade();
			AudioController.Play("UI_Purchase");
			// Checked after the increment, so the goal call follows the purchase that reaches the
			// saved maximum.
			if (PlayerSaveData.IsCharacterUpgradeLevelMax(upgradeType))
			{
				GoalDatabase.UpgradeMax(upgradeType);
			}
		}
		else
		{
			LegoBatmanUI.ShowPopupNeedCoins();
			AudioController.Play("UI_Fail");
		}
	}

	private void UpdateDisplay(int level, bool initialDisplay)
	{
		switch (upgradeType)
		{
			case CharacterUpgradeType.Batarangs:
				boostDescriptionA.text = LocManager.BuildString("{number} Batarangs.", GameData.CalculatePlayerProjectileCount());
				batarangIcon.SetActive(true);
				break;
			case CharacterUpgradeType.Magnet:
				boostDescriptionA.text = LocManager.BuildString("Duration: {number} seconds.", GameData.CalculatePlayerMagnetDuration());
				magnetIcon.SetActive(true);
				break;
			case CharacterUpgradeType.Shield:
				boostDescriptionA.text = LocManager.BuildString("Duration: {number} seconds.", GameData.CalculatePlayerShieldDuration());
				shieldIcon.SetActive(true);
				break;
		}
		// Shows the price of the next upgrade from this level; at or past the end of the table
		// this is the last entry.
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
	/// Clamps the level into the table: with costs [100, 250, 500], level 5 costs 500 and level -1
	/// costs 100. A missing or empty table gives 100 coins.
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
	/// Full once the saved level reaches the count of star objects; with 5 stars, level 5 is the
	/// top and purchases stop.
	/// </summary>
	private bool IsFullyUpgraded()
	{
		return PlayerSaveData.CharacterUpgradeLevel(upgradeType) >= upgradeLevels.Count;
	}
}
