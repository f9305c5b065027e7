/*
 * Runs the store menu. Launch remembers which screen opened it, shows the coin display and builds
 * the list for the last selected category. Category 0 lists one row per character upgrade type.
 * Every other category index maps to the vehicle part type one lower and lists unlocked parts
 * first, then locked parts whose goal is current, then locked parts with a later goal. Back fades
 * out, clears the rows and hands control to the remembered screen. Tab badges are refreshed from
 * save data, including when a part row clears its own badge.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StoreCategoryTab
{
	/// <summary>
	/// The tab's first child is shown when the tab is selected, and its second child when it is
	/// not.
	/// </summary>
	public GameObject tab;
	public GameObject pushNotification;
}

public class StoreScreen : MonoBehaviour
{
	public enum PreviousScreen
	{
		Costume,
		Title,
		Vehicle,
		EOR
	}
	/// <summary>
	/// Set by Launch and read on back to choose the return call; previousScreen must carry the
	/// component that matches this type.
	/// </summary>
	private PreviousScreen previousScreenType;
	private GameObject previousScreen;
	[Header("CategoryTabs")]
	public List<StoreCategoryTab> tabs;
	/// <summary>
	/// Kept between launches, so reopening the store shows the last category viewed.
	/// </summary>
	private int currentCategory;
	[Header("Scroll")]
	public GameObject characterUpgradePrefab;
	public GameObject vehiclePartUpgradePrefab;
	public GameObject lockedUpgradePrefab;
	public GameObject scrollAreaParent;

	public void Launch(PreviousScreen previousScreenType, GameObject previousScreen)
	{
		TORVONO.FlurryAnalytics.Instance.LogEvent("LBM_MenuSection_Store");
		CoinDisplay.Show();
		this.previousScreenType = previousScreenType;
		this.previousScreen = previousScreen;
		gameObject.SetActive(true);
		// The rows are rebuilt on each launch because going back destroys them.
		OnCategoryChanged(currentCategory);
		UpdatePushNotifications();
		TORVONO.FlurryAnalytics.Instance.LogEvent("LBM_MenuSection_Store");
	}

	public void Update()
	{
		// The Android hardware back key acts like the on-screen back button.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
	}

	public void OnBackButtonPressed()
	{
		FullScreenFadeOut.Show(OnBackButtonFadeComplete);
		AudioController.Play("UI_Back");
	}

	/// <summary>
	/// Runs once the screen is fully faded, so the swap is hidden. The rows are destroyed before
	/// the screen is disabled, and the fade is lifted last.
	/// </summary>
	private void OnBackButtonFadeComplete()
	{
		CoinDisplay.Hide();
		UnityUtil.DestroyAllChildren(scrollAreaParent, false);
		switch (previousScreenType)
		{
			case PreviousScreen.Costume:
				previousScreen.GetComponent<CostumeSelect>().ReturnFromStore();
				break;
			case PreviousScreen.Title:
				previousScreen.GetComponent<TitleScreen>().ReturnFromUIScreen();
				break;
			case PreviousScreen.Vehicle:
				previousScreen.GetComponent<Builder>().ReturnFromStore();
				break;
			case PreviousScreen.EOR:
				previousScreen.GetComponent<EOR>().ReturnFromStore();
				break;
		}
		gameObject.SetActive(false);
		FullScreenFadeOut.Hide(null);
	}

	public void OnCategoryChanged(int categoryIndex)
	{
		AudioController.Play("UI_SelectItem");
		for (int i = 0; i < tabs.Count; ++i)
		{
			tabs[i].tab.transform.GetChild(0).gameObject.SetActive(i == categoryIndex);
			tabs[i].tab.transform.GetChild(1).gameObject.SetActive(i != categoryIndex);
		}
		// Old rows are destroyed before new ones are added, so switching tabs does not stack
		// lists.
		UnityUtil.DestroyAllChildren(scrollAreaParent, false);
		if (categoryIndex == 0)
		{
			// Adds one row per enum member, cast from its index, so the enum values must run from
			// 0 to count - 1.
			int count = System.Enum.GetNames(typeof(CharacterUpgradeType)).Length;
			for (int i = 0; i < count; ++i)
			{
				GameObject item = GameObject.Instantiate(characterUpgradePrefab);
				item.transform.SetParent(scrollAreaParent.transform, false);
				item.GetComponent<StoreItemUpgradeCharacter>().Initialise((CharacterUpgradeType)i);
			}
		}
		else
		{
			// The tab index is one ahead of the part type: tab 1 is part type 0 and tab 2 is part
			// type 1.
			var list = VehiclePartDatabase.PartList((VehiclePart.Type)categoryIndex - 1);
			foreach (var part in list)
			{
				if (PlayerSaveData.IsVehiclePartUnlocked(part))
				{
					GameObject item = GameObject.Instantiate(vehiclePartUpgradePrefab);
					item.transform.SetParent(scrollAreaParent.transform, false);
					item.GetComponent<StoreItemUpgradeVehicle>().Initialise(this, part);
				}
			}
			// Second pass adds locked parts whose goal is current; a locked part with no goal is
			// listed in neither this pass nor the next.
			foreach (var part in list)
			{
				var goalData = GoalDatabase.FindGoalForVehiclePart(part);
				if (goalData != null && GoalDatabase.IsCurrentGoal(goalData))
				{
					if (!PlayerSaveData.IsVehiclePartUnlocked(part))
					{
						GameObject item = GameObject.Instantiate(lockedUpgradePrefab);
						item.transform.SetParent(scrollAreaParent.transform, false);
						item.GetComponent<StoreItemLocked>().Initialise(part);
					}
				}
			}
			// Third pass adds locked parts whose goal is not current, so they come after the
			// current-goal entries.
			foreach (var part in list)
			{
				var goalData = GoalDatabase.FindGoalForVehiclePart(part);
				if (goalData != null && !GoalDatabase.IsCurrentGoal(goalData))
				{
					if (!PlayerSaveData.IsVehiclePartUnlocked(part))
					{
						GameObject item = GameObject.Instantiate(lockedUpgradePrefab);
						item.transform.SetParent(scrollAreaParent.transform, false);
						item.GetComponent<StoreItemLocked>().Initialise(part);
					}
				}
			}
		}
		currentCategory = categoryIndex;
	}

	public void UpdatePushNotifications()
	{
		// Starts at 1 because tab 0 is the character category and has no part-type badge; tab i
		// maps to part type i - 1.
		for (int i = 1; i < tabs.Count; ++i)
		{
			if (tabs[i].pushNotification != null)
			{
				VehiclePart.Type type = (VehiclePart.Type)(i - 1);
				tabs[i].pushNotification.SetActive(PlayerSaveData.ShowPushNotification_Store_Category(type));
			}
		}
	}
}
