using System.Collections.Generic;
using TORVONO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frontend screen for creating your vehicle
/// </summary>
public class Builder : MonoBehaviour
{
	/// <summary>
	/// Null when launched from the costume select; the back path then relies on titleScreen being
	/// set, so exactly one of the two is non-null after Launch.
	/// </summary>
	private TitleScreen titleScreen;		// Points back to the start screen that launched the builder
	private CostumeSelect costumeSelect;	// Points back to the costume select that launched the builder

	public GameObject startGameButton;					// Button which triggers the game to load

	[Header("Models")]
	public GameObject carouselContentNode;  // Carousel content to place the vehicle parts in
	public GameObject carouselItemPrefab;	// Prefab to instantiate for each carousel item
	public GameObject vehiclePreviewHolder;	// Vehicle is parented to this node

	[Header("Categories")]
	public BuilderCategoryButton categoryChassis;    	// Button for choosing the chassis category
	public BuilderCategoryButton categoryHood;    		// Button for choosing the hood category
	public BuilderCategoryButton categoryWeapon;    	// Button for choosing the weapons category
	public BuilderCategoryButton categoryWheel;    		// Button for choosing the wheels category

	[Header("Part Info")]
	public Text partName;							// Displays the part name
	public Text partRarity;							// Displays the rarity description
    public List<GameObject> stars;				      	// Array of the different star settings
    

	[Header("Headstart")] 
	public GameObject headstartButton;
	public GameObject headstartButtonActive;				// Displays the headstart button details
	public GameObject headstartButtonInactive;
	public Text headstartButtonCost;

    [Header("Statistics")]
	public BuilderStatBar statHealth;				// Displays the statistic bar for health
	public BuilderStatBar statSpeed;				// Displays the statistic bar for speed
	public BuilderStatBar statSwag;					// Displays the statistic bar for swag
	public BuilderStatBar statDamage;				// Displays the statistic bar for damage

	/// <summary>
	/// Starts at the enum default until LaunchInternal forces Chassis, which is why that first
	/// ChangeCategory call passes force.
	/// </summary>
	public VehiclePart.Type currentCategory { get; private set; }	// Current part category being viewed
	private Vehicle vehicle;										// Vehicle being constructed

	private bool wasLaunchedFromTitleScreen;		// Was launched from the title screen

	/// <summary>
	/// Stat bars animate toward their target each frame, so RefreshVehicleStats only sets targets
	/// and this call does the easing.
	/// </summary>
	public void Update()
	{
		// Update statbars
		UpdateVehicleStats();

		// Android back key
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKeyDown(KeyCode.Escape) )
			{
				OnBackPressed();
			}
		}
	}

	// Launch from the title screen
	public void Launch(TitleScreen titleScreen)
	{
		this.titleScreen = titleScreen;
		this.costumeSelect = null;
		
		LaunchInternal();
	}

	// Launch from the costume select screen
	public void Launch(CostumeSelect costumeSelect)
	{
		this.titleScreen = null;
		this.costumeSelect = costumeSelect;

		LaunchInternal();
	}

	// General code for launching
	private void LaunchInternal()
	{
		// Show coin display
		CoinDisplay.Show();

		// Trigger ui environment
		EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.UI_Builder, true);

		// Switch skybox 
		UISkyboxSwitcher.CreateBuilderSkybox();

		// Share with screenshot mode
		Screenshot.SetBuilder(this);

		// Force into scene
		gameObject.SetActive(true);

		// Validate category
		ChangeCategory(VehiclePart.Type.Chassis, true);
		// Must run before RefreshVehicleStats, which reads the vehicle field this creates; on
		// first launch vehicle is still null until here.
		RefreshVehiclePreview(VehiclePart.Type.Chassis);
		RefreshVehicleStats(true);

		// Check headstart
		headstartButtonActive.SetActive(PlayerSaveData.IsHeadstartActive());
		// Mirrors the active node so exactly one of the two headstart visuals is shown.
		headstartButtonInactive.SetActive(!headstartButtonActive.activeSelf);
		headstartButtonCost.text = GameData.instance.headstartCost.ToString();

		// Buttons
		startGameButton.SetActive(costumeSelect != null);
		headstartButton.SetActive(costumeSelect != null);

		// Flurry
		FlurryAnalytics.Instance.LogEvent("LBM_MenuSection_VehicleSelect");
	}

	// Exit to the start screen
	public void OnBackPressed()
	{
		// Hide coin display
		CoinDisplay.Hide();
		FullScreenFadeOut.Show(OnBackPressedFadeComplete);

		AudioController.Play("Back");
	}

	// Fade complete after back pressed
	void OnBackPressedFadeComplete()
	{
		// Runs before handing back so the carousel, skybox and screenshot link are torn down while
		// this screen still owns them.
		ClearUI();
		
		if( costumeSelect != null ) 
		{
			costumeSelect.ReturnFromVehicleSelect();
		}
		else 
		{
			titleScreen.ReturnFromSubscreen();
		} 

		FullScreenFadeOut.Hide(null);
	}

	// Launch into the game
	public void LaunchGame()
	{
		FullScreenFadeOut.Show(LaunchGameFadeComplete);

		AudioController.Play("UI_Go");
	}

	/// <summary>
	/// Coins are spent only if Purchase returns true; on failure no state changes and the
	/// need-coins popup is shown instead.
	/// </summary>
	public void PurchaseHeadstart()
	{
		if ( PlayerSaveData.Purchase( PlayerSaveData.CurrencyType.Coins, GameData.instance.headstartCost ) )
		{
			PlayerSaveData.SetHeadstartActive(true);
			headstartButtonActive.SetActive(true);
			headstartButtonInactive.SetActive(false);
			AudioController.Play("UI_Purchase");
		}
		else
		{
			LegoBatmanUI.ShowPopupNeedCoins();
			AudioController.Play( "UI_Fail" );
		}
	}

	// Fade complete for launching into the game
	void LaunchGameFadeComplete()
	{
		ClearUI();
		// Only reachable from the start button, which is shown only when costumeSelect is set, so
		// this dereference relies on that.
		costumeSelect.LaunchGame();
	}

	// Launch the store screen to purchase parts
	public void LaunchStore()
	{
		LegoBatmanUI.LaunchStore(StoreScreen.PreviousScreen.Vehicle, gameObject );

		AudioController.Play("UI_Select");
	}

	// Returning from the store screen
	public void ReturnFromStore()
	{
		// The store's back hid the coin display; other state is left as it was when the store opened.
		CoinDisplay.Show();
		gameObject.SetActive(true);
	}

	// Clear any ui data
	void ClearUI()
	{
		UnityUtil.DestroyAllChildren(carouselContentNode, false);
		UISkyboxSwitcher.DestroySkybox();
		Screenshot.SetBuilder(null);
		gameObject.SetActive(false);
	}

	#region Categories
	
	// Callback: select chassis
	public void ChangeCategoryToChassis()
	{
		ChangeCategory(VehiclePart.Type.Chassis, false);
		AudioController.Play("UI_Select");
	}

	// Callback: select hood
	public void ChangeCategoryToHood()
	{
		ChangeCategory(VehiclePart.Type.Hood, false);
		AudioController.Play("UI_Select");
	}

	// Callback: select weapons
	public void ChangeCategoryToWeapons()
	{
		ChangeCategory(VehiclePart.Type.Weapon, false);
		AudioController.Play("UI_Select");
	}

	// Callback: selct wheels
	public void ChangeCategoryToWheels()
	{
		ChangeCategory(VehiclePart.Type.Wheel, false);
		AudioController.Play("UI_Select");
	}

	// Change the selected category
	private void ChangeCategory(VehiclePart.Type newCategory, bool force)
	{
		// Nothing to do?
		if (force == false && newCategory == currentCategory)
		{
			return;
		}

		// Clear parts
		UnityUtil.DestroyAllChildren(carouselContentNode, false);
	
		// Instantiate the part instances into the carousel
		currentCategory = newCategory;
		List<VehiclePart> parts = VehiclePartDatabase.PartList(newCategory);
		foreach (VehiclePart part in parts)
		{
			GameObject partInstance = Instantiate(carouselItemPrefab);
			partInstance.transform.SetParent(carouselContentNode.transform, false);
			partInstance.GetComponent<BuilderCarouselItem>().Initialise(this, part);

			// Set layer
			partInstance.SetLayerRecursive(partInstance);

			// Kill any active animations
			KillAnimations(partInstance);

			// Kill pfx
			KillPFX(partInstance);
		}

		// Update part selection buttons
		SetPartSelectionButtonStatus(categoryChassis.button, newCategory == VehiclePart.Type.Chassis);
		SetPartSelectionButtonStatus(categoryHood.button, newCategory == VehiclePart.Type.Hood);
		SetPartSelectionButtonStatus(categoryWeapon.button, newCategory == VehiclePart.Type.Weapon);
		SetPartSelectionButtonStatus(categoryWheel.button, newCategory == VehiclePart.Type.Wheel);

		// Push notifications
		UpdatePushNotificationIcons();

		// Drop camera down
		GetComponentInChildren<ModelViewerInputHandler>().SetCameraProfile( newCategory, false );
		
		// Refresh description
		RefreshPartInfo(PlayerSaveData.GetEquippedVehiclePart(newCategory));
	}

	// Set category button state
	void SetPartSelectionButtonStatus(GameObject button, bool statusOn)
	{
		// Expects each category button to have a first child whose child 0 is the selected look
		// and child 1 the unselected look.
		button.transform.GetChild(0).GetChild(0).gameObject.SetActive(statusOn);
		button.transform.GetChild(0).GetChild(1).gameObject.SetActive(!statusOn);
	}

	#endregion

	#region Vehicle parts

	// Equip a vehicle part
	public void EquipVehiclePart(VehiclePart part)
	{
		PlayerSaveData.EquipVehiclePart(part);

		// Rebuilds the whole vehicle from saved equipment, so EquipVehiclePart must be saved
		// first.
		RefreshVehiclePreview(part.type);

		// Removed hilight
		BuilderCarouselItem[] items = carouselContentNode.GetComponentsInChildren<BuilderCarouselItem>();
		foreach (BuilderCarouselItem item in items)
		{
			item.RefreshCheckmark();
		}

		// Show description
		RefreshPartInfo(part);

		// Push notification
		UpdatePushNotificationIcons();
	}

	// Refresh the vehicle that is shown in the preview area
	void RefreshVehiclePreview(VehiclePart.Type newPartType)
	{
		// Destroys the previous preview so only one vehicle sits under the holder.
		UnityUtil.DestroyAllChildren(vehiclePreviewHolder, false);

		vehicle = Vehicle.Create(PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Chassis),
										PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Hood),
										PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Weapon),
										PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Wheel));

		vehicle.chassisInstance.transform.SetParent((vehiclePreviewHolder.transform), false);
		vehicle.PlayBuildAnimation(newPartType);

		// Kill boost pfx
		KillBoostPFX(vehicle.chassisInstance);

		// Set layer
		vehicle.chassisInstance.SetLayerRecursive(vehiclePreviewHolder);

		// Refresh vehicle stats
		RefreshVehicleStats(false);
	}

	// Refresh the statistics bars
	void RefreshVehicleStats(bool snap)
	{
		// Each bar is the stat as a fraction of the database maximum, e.g. health 30 against a max
		// of 60 gives 0.5.
		statHealth.SetScale(vehicle.health / (float)(VehiclePartDatabase.MaxHealthStat()), snap);
		statSpeed.SetScale(vehicle.speed / (float)(VehiclePartDatabase.MaxSpeedStat()), snap);
		statSwag.SetScale(vehicle.swag / (float)(VehiclePartDatabase.MaxSwagStat()), snap);
		statDamage.SetScale(vehicle.damage / (float)(VehiclePartDatabase.MaxDamageStat()), snap);
	}

	// Updates the vehicle stats
	void UpdateVehicleStats()
	{
		statHealth.Update();
		statSpeed.Update();
		statSwag.Update();
		statDamage.Update();
	}

	#endregion

	#region Vehicle part info

	// Update the part info box
	void RefreshPartInfo(VehiclePart partData)
	{
		partName.text = partData.DisplayName();
		UIUtil.InitialiseRarity(partRarity, partData.rarity );

		// Stars
		for (int i = 0; i < stars.Count; i++)
		{
			// Filled star for indices below the count, empty star otherwise; a part with 3 stars
			// and 5 slots shows 3 filled, 2 empty.
			stars[i].transform.GetChild(0).SetActive( partData.stars > i );
			stars[i].transform.GetChild(1).SetActive( partData.stars <= i );
		}
	}

	// Remove all anim controllers from an object
	static public void KillAnimations( GameObject target )
	{
		// Passing true includes inactive children so disabled animators are removed as well.
		Animator[] animators = target.GetComponentsInChildren<Animator>(true);
		foreach( Animator animator in animators )
		{
			Destroy(animator);
		}
	}

	// Remove all particle effects from an object
	static public void KillPFX(GameObject target)
	{
		ParticleEffect[] particleControllers = target.GetComponentsInChildren<ParticleEffect>(true);
		foreach (ParticleEffect particleController in particleControllers)
		{
			Destroy(particleController);
		}

		ParticleSystem[] particleSystems = target.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			Destroy(particleSystem);
		}
	}

	// Remove all boost pfx from an object
	static public void KillBoostPFX(GameObject target)
	{
		// A set so a node found by more than one path is disabled once.
		HashSet<GameObject> nodes = new HashSet<GameObject>();
		Vehicle.CollectNodes(ref nodes, "LOCATOR_", target);
		foreach (GameObject node in nodes)
		{
			if (node.name.Contains("Boost"))
			{
				node.SetActive(false);
			}
		}
	}

	// Update push notifications for the category buttons
	void UpdatePushNotificationIcons()
	{
		categoryChassis.pushNotification.SetActive( PlayerSaveData.ShowPushNotification_Builder_Category(VehiclePart.Type.Chassis ) );
		categoryHood.pushNotification.SetActive( PlayerSaveData.ShowPushNotification_Builder_Category(VehiclePart.Type.Hood ) );
		categoryWeapon.pushNotification.SetActive( PlayerSaveData.ShowPushNotification_Builder_Category(VehiclePart.Type.Weapon ) );
		categoryWheel.pushNotification.SetActive( PlayerSaveData.ShowPushNotification_Builder_Category(VehiclePart.Type.Wheel ) );
	}

	#endregion
}
