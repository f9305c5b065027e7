using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterBiographyScreen : MonoBehaviour
{
	private MovieMenu movieMenu;						// The movie menu to return to
	private TitleScreen titleScreen;					// The title screen to return to

	public Text characterName;							// Displays the name of the current character
	public Text characterBiography;						// Displays the biography of the current character
	public Text characterRatingDesc;					// Displays the rating string description of the character
	public Text characterRatingValue;					// Displays the rating string value of the character
	public Text characterFact;							// Display the character fun fact

	public Scrollbar scrollbar;                         // Scrollbar shown on the biography

	private int displayCharacter;						// Currently selected character

	/// <summary>
	/// Stored in PlayerPrefs rather than player save data, so a save reset leaves the last shown
	/// character.
	/// </summary>
	private string saveDataKey = "bio_screen_last_character";	// Save data key to store the current display character

	[System.Serializable]
	public class DisplayData
	{
		public GameObject displayNode;					// Contains the character hierarchy
		public string identifier;						// Identifier string of the character
	}
	public List<DisplayData> displayData;				// Collection of characters that can be cycled though

	public void Update()
	{
		// Android back key
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKeyDown(KeyCode.Escape) )
			{
				OnBackButtonPressed();
			}
		}
	}

	public void Launch(TitleScreen titleScreen, MovieMenu movieMenu)
	{
		this.movieMenu = movieMenu;
		this.titleScreen = titleScreen;

		// Find the last displayed character
		displayCharacter = PlayerPrefs.GetInt( saveDataKey, 0 );

		gameObject.SetActive(true);
		// Passing the current index as previous hides then shows the same node, which leaves it
		// active.
		UpdateDisplay(displayCharacter);
	}

	// Return to the screen that launched the biography
	public void OnBackButtonPressed()
	{
		gameObject.SetActive(false);

		AudioController.Play("UI_Back");

		if( movieMenu )
		{
			movieMenu.ReturnFromSubscreen();
		}
		else
		{
			titleScreen.ReturnFromSubscreen();
		}
	}

	#region Character Display

	// Switch to the next character
	public void NextCharacter()
	{
		int previousDisplay = displayCharacter;
		// Wraps from the last character back to index 0.
		displayCharacter = (displayCharacter + 1) % displayData.Count;

		// Save defaults
		PlayerPrefs.SetInt(saveDataKey, displayCharacter);

		// Refresh
		AudioController.Play("UI_SelectItem");
		UpdateDisplay(previousDisplay);
	}

	// Switch to the previous character
	public void PrevCharacter()
	{
		int previousDisplay = displayCharacter;
		// Adds Count before subtracting so the value never goes negative; from 0 with 5 entries it
		// gives 4.
		displayCharacter = (displayCharacter + displayData.Count - 1) % displayData.Count;

		// Save defaults
		PlayerPrefs.SetInt(saveDataKey, displayCharacter);

		// Refresh
		UpdateDisplay(previousDisplay);
		AudioController.Play("UI_SelectItem");
	}

	// Update displayed character
	void UpdateDisplay(int previousDisplay)
	{
		// Clear existing display node
		if (displayData[previousDisplay].displayNode != null)
		{
			displayData[previousDisplay].displayNode.SetActive(false);
		}

		// Activate new
		if (displayData[displayCharacter].displayNode != null)
		{
			displayData[displayCharacter].displayNode.SetActive(true);
		}

		// Fill out UI
		CharacterBiographyData data = CharacterDatabase.GetBiographyData(displayData[displayCharacter].identifier);
		if (data != null)
		{
			characterName.text = LocManager.Translate( data.displayName.Trim(), LocManager.Category.Game );
			characterBiography.text = LocManager.Translate( data.bio.Trim(), LocManager.Category.Game );
			characterRatingDesc.text = LocManager.Translate(data.ratingDesc.Trim(), LocManager.Category.Game);
			characterRatingValue.text = LocManager.Translate(data.ratingValue.Trim(), LocManager.Category.Game);
			characterFact.text = LocManager.Translate(data.fact.Trim(), LocManager.Category.Game);
		}
	}

	#endregion
}
