using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORVONO;

/// <summary>
/// Handles the main costume select screen, where characters can be selected for the Lego Builder game
/// </summary>
public class CostumeSelect : MonoBehaviour
{
	public float carouselItemSpacing = 3.0f;			// Local distance between carousel items
	public float carouselItemSnapSpeed = 5.0f;			// Speed carousel items snap to their position after releasing the input

	private CostumeSelectBackground background;			// Points to the instantiate of the costume select ui background
	private TitleScreen titleScreen;					// Points back to the title screen object

	private List<CostumeSelectCarouselItem> items = new List<CostumeSelectCarouselItem>();		// Collection of the instantiated carousel items

	public string builderPrefabName;					// Prefab of the vehicle builder screen
	private GameObject builderInstance;					// Instantiated object for the vehicle builder screen

	[Header("2D")]
	public GameObject playButton;						// Button to play as a character
	public GameObject buyNode;							// Button to purchase the character
	public Text buyButtonCostDisplay;					// Displays how much the character costs
	public Text displayName;							// Character name display
	public Text rarity;									// Rarity display
	public List<GameObject> stars;				      	// Array of the different star settings

	[Header("3D")]
	public GameObject carouselItemPrefab;

	[Header("Input")]
	public float scrollSpeed = 10.0f;					// Scroll multiplier to convert input to local distance

	private float scrollPosition;						// Current scroll position
	private float scrollVelocity;						// Rate of change of the scroll position

	private Vector2 dragInputLocationStart;				// Where the drag input started
	private Vector2 dragInputLocationLastFrame;			// Where the drag input was on the previous frame
	private float dragScrollPositionStart;				// Drag scroll position
	private bool isDragging;							// Is actively dragging 

	[Header("Swing")]
	public float swingGravity = -9.8f;					// Gravity to influence the swing of the items
	private float verletLength = 5.0f;					// Distance between the verlet points
	private float verletDragSpeed = 0.01f;				// Rate of change of the input position

	private Vector2 verletFixedPosition;				// Verlet position locked to the top of the carousel
	private Vector2 verletFixedPositionDragStart;		// Verlet position locked to the top of the carousel at the start of dragging
	private Vector2 verletMovingPosition;				// Verlet position at the base of the carousel
	private Vector2 verletMovingPositionPrev;			// Verlet position on the previous frame

	private CharacterData currentSelection;				// Currently selected character data

	// Initialise the frontend screen
	public void Launch(TitleScreen titleScreen)
	{
		this.titleScreen = titleScreen;

		// Nab attention
		AudioController.Play("UI_CharSelect_In");
		VOHandler.inst.CostumeSelect();

		// Show coin display
		CoinDisplay.Show();

		// Trigger ui environment
		EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.UI_CostumeSelect, true);

		// Spawn assets
		background = UI3DBackgrounds.InitialiseCostumeSelect();
		currentSelection = null;

		// Instantiate model prefabs into the carousel
		if (carouselItemPrefab != null)
		{
			// Every character is spawned twice so the wrapping carousel has enough items to fill
			// both sides of the view.
			for (int i = 0; i < 2; i++)
			{
				foreach (CharacterData data in CharacterDatabase.GetCharacterData())
				{
					GameObject instance = Instantiate(carouselItemPrefab, null, false);
					instance.transform.SetParent(background.carousel.transform, false);
					CostumeSelectCarouselItem carouselItem = instance.GetComponent<CostumeSelectCarouselItem>();
					carouselItem.Initialise(this, data);

					items.Add(carouselItem);
				}
			}

			// Jump to current selection
			string currentCharacter = PlayerSaveData.CurrentCharacter();
			// No break, so with duplicated items the scroll ends on the last match in the second
			// copy.
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].characterData.identifier == currentCharacter)
				{
					OnCostumeCarouselItemSelected(items[i].characterData);
					// Negative because item i sits i spacings to the right at scroll 0; e.g. i = 4
					// with spacing 3 gives -12.
					scrollPosition = -(i * carouselItemSpacing);
				}
			}
		}

		// Show
		background.SetActive(true);
		gameObject.SetActive(true);

		// Reset verlet
		ResetVerlet();

		// Flurry
		FlurryAnalytics.Instance.LogEvent("LBM_MenuSection_CostumeSelect");
	}

	// Launch the store screen to purchase parts
	public void LaunchStore()
	{
		AudioController.Play("UI_Select");

		LegoBatmanUI.LaunchStore(StoreScreen.PreviousScreen.Costume, gameObject);
	}

	// Reset user interaction after returning from the store screen
	public void ReturnFromStore()
	{
		CoinDisplay.Show();
		gameObject.SetActive(true);
	}

	// Launch the vehicle select screen
	public void LaunchVehicleSelect()
	{
		AudioController.Play("UI_SelectItem");
		// Locked characters cannot proceed; the select sound still plays.
		if (PlayerSaveData.IsCharacterUnlocked(currentSelection))
		{
			FullScreenFadeOut.Show(LaunchVehicleSelectFadeComplete);
		}
	}

	// Complete the fade before launching the vehicle select screen
	void LaunchVehicleSelectFadeComplete()
	{
		// Hide screen
		gameObject.SetActive(false);
		background.SetActive(false);

		// Spawn the vehicle select screen
		builderInstance = LegoBatmanUI.AddScreen(builderPrefabName);
		builderInstance.GetComponent<Builder>().Launch(this);

		FullScreenFadeOut.Hide(null);
	}

	// Return from the vehicle select screen
	public void ReturnFromVehicleSelect()
	{
		Destroy(builderInstance);
		builderInstance = null;
		
		// Restore
		CoinDisplay.Show();
		gameObject.SetActive(true);
		background.SetActive(true);
	}

	// Launch the game
	public void LaunchGame()
	{
		// Remove vehicle select screen
		ReturnFromVehicleSelect();

		// Clear menu
		ClearUIData();

		titleScreen.LaunchGame();
	}

	// Launch the title screen
	public void Exit()
	{
		FullScreenFadeOut.Show(ExitFadeComplete);
		AudioController.Play("UI_Back");
	}

	// Completing the fade before launching the title screen
	void ExitFadeComplete()
	{
		ClearUIData();
		titleScreen.ReturnFromUIScreen();
		FullScreenFadeOut.Hide(null);
	}

	// Clear ui data
	void ClearUIData()
	{
		UI3DBackgrounds.DestroyCostumeSelect();
		// Only forgets the references; the items themselves go with the destroyed background.
		items.Clear();
		gameObject.SetActive(false);
	}

	// Callback for a carousel item becoming selected
	public void OnCostumeCarouselItemSelected(CharacterData data)
	{
		// The positioning loop calls this every frame for the centred item, so repeats are ignored
		// to avoid replaying sounds and animations.
		if (data == null || currentSelection == data)
		{
			return;
		}

		if ( PlayerSaveData.IsCharacterUnlocked(data) )
		{
			PlayerSaveData.SetCurrentCharacter(data.identifier);
			buyNode.SetActive(false);
			playButton.SetActive(true);

			AudioController.Play("UI_CharSelect_Next");
		}
		else
		{
			buyNode.SetActive(true);
			buyNode.GetComponent<Animator>().Play("Idle", 0, 0.0f);
			buyButtonCostDisplay.text = data.unlockCost.ToString();

			AudioController.Play("UI_CharSelect_Next");

			playButton.SetActive(false);
		}

		displayName.text = LocManager.Translate(data.displayName, LocManager.Category.Game);
        UIUtil.InitialiseRarity(rarity, data.rarity );

        // Stars
        for (int i = 0; i < stars.Count; i++)
		{
            bool on = i < data.starRating;
			stars[i].transform.GetChild(0).SetActive( on );
			stars[i].transform.GetChild(1).SetActive( !on );
		}

		// Assigned last so the early-out above compares against the previous selection.
		currentSelection = data;
	}

	// Callback for when unlocking a carousel character
	public void PurchaseCostume()
	{
		if ( PlayerSaveData.Purchase( PlayerSaveData.CurrencyType.Coins, currentSelection.unlockCost ) )
		{
			PlayerSaveData.UnlockCharacter(currentSelection);
			PlayerSaveData.SetCurrentCharacter(currentSelection.identifier);
			PlayerSaveData.PurchaseCharacter();

			buyNode.GetComponent<Animator>().SetTrigger("Unlock");
			playButton.SetActive(true);

			AudioController.Play("UI_Purchase");

			// Highlight the item
			foreach( CostumeSelectCarouselItem item in items )
			{
				if( item.characterData == currentSelection )
				{
					// Every copy of the character in the duplicated carousel is restored, not just
					// the centred one.
					item.materialSwitch.RestoreMaterials();
					item.lightPFX.SetActive(true);
				}
			}
		}
		else
		{
			LegoBatmanUI.ShowPopupNeedCoins();
		}
	}

	// Update the state of the screen
	public void Update()
	{
		// Swipe inputs
		if (InputUtil.StartInputInWorld(false))
		{
			dragInputLocationStart = InputUtil.InputPosition();
			dragInputLocationLastFrame = dragInputLocationStart;
			dragScrollPositionStart = scrollPosition;
			isDragging = true;
			verletFixedPositionDragStart = verletFixedPosition;
		}
		else if (isDragging)
		{
			Vector2 inputPosition = InputUtil.InputPosition();
			if (InputUtil.MoveInput())
			{
				// Scroll
				Vector2 positionDelta = inputPosition - dragInputLocationStart;
				// Measured from the drag start, not the last frame, so the position cannot drift
				// over a long drag.
				scrollPosition = dragScrollPositionStart - (positionDelta.x * scrollSpeed);

				// Verlet
				verletFixedPosition = verletFixedPositionDragStart - (positionDelta * verletDragSpeed);

				dragInputLocationLastFrame = inputPosition;
			}
			else if (InputUtil.EndInput())
			{
				isDragging = false;
			}
		}
		// Carousel items settle
		else
		{
			// Reset velocity 
			scrollVelocity = 0.0f;

			// Calculate snap distance
			float snapPosition = Mathf.Round(scrollPosition / carouselItemSpacing) * carouselItemSpacing;
			scrollPosition = MoveTowards(scrollPosition, snapPosition, carouselItemSnapSpeed);
		}

		// Update carousel items
		UpdateCarouselItemPositioning();
		UpdateCarouselItemSwing();

		// Android back key
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Exit();
			}
		}
	}

	// Move from one value to another
	float MoveTowards(float src, float dest, float speed)
    {
        float delta = speed * Time.deltaTime;

        // Lands exactly on the target instead of overshooting when within one frame's step.
        if (Mathf.Abs(dest - src) <= delta)
        {
            return dest;
        }
        else
        {
            return dest < src ? src - delta : src + delta;
        }
    }

	// Update positioning of the carousel items
	public void UpdateCarouselItemPositioning()
	{
		float carouselDistance = scrollPosition;
		// Items are laid out in one row whose total length wraps; with 10 items at spacing 3 the
		// ring is 30 long.
		float carouselLength = items.Count * carouselItemSpacing;

		// Wrap into the carousel length
		for(; carouselDistance > 0.5f * carouselLength; carouselDistance -= carouselLength)
		{}
		for(; carouselDistance < -0.5f * carouselLength; carouselDistance += carouselLength)
		{}

		foreach ( CostumeSelectCarouselItem item in items )
		{
			// Position
			item.transform.localPosition = Vector3.right * carouselDistance;

			// Selection check
			if( Mathf.Abs( carouselDistance ) < carouselItemSpacing * 0.5f )
			{
				OnCostumeCarouselItemSelected( item.characterData );
			}

			// Increment
			carouselDistance += carouselItemSpacing;
			// Each following item wraps back to the left once it passes half the ring, giving the
			// endless loop.
			for(; carouselDistance > carouselLength * 0.5f; carouselDistance -= carouselLength)
			{}
		}
	}

	// Reset the verlet points
	public void ResetVerlet()
	{
		verletFixedPosition = Vector2.zero;
		verletMovingPosition = Vector2.down * verletLength;
		verletMovingPositionPrev = verletMovingPosition;
	}

	// Update the swing rotation of the carousel items
	public void UpdateCarouselItemSwing()
	{
		// Verlet update
		Vector2 positionBeforeStep = verletMovingPosition;
		// Verlet step: velocity is implied by the previous position, and gravity is scaled by the
		// frame time squared.
		Vector2 force = Vector2.down * swingGravity * Time.deltaTime * Time.deltaTime;
		verletMovingPosition += (verletMovingPosition - verletMovingPositionPrev) + force;

		// Length constraint
		if (((verletMovingPosition - verletFixedPosition).magnitude) > verletLength)
		{
			// Clamps to the rope length only when stretched, so the point can swing closer but
			// never farther than verletLength.
			verletMovingPosition = verletFixedPosition + (verletLength * (verletMovingPosition - verletFixedPosition).normalized);
		}

		// Calculate angle
		float angle = Mathf.Acos((verletMovingPosition - verletFixedPosition).normalized.y);
		if (verletMovingPosition.x < verletFixedPosition.x)
		{
			angle = -angle;
		}

		// Restore
		verletMovingPositionPrev = positionBeforeStep;

		// The 180 yaw turns the items to face the camera while the swing angle tilts them around
		// z.
		Quaternion rotation = Quaternion.Euler(0.0f, 180.0f, angle * Mathf.Rad2Deg);
		foreach (CostumeSelectCarouselItem item in items)
		{
			item.transform.rotation = rotation;
		}
	}
}
