using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Debug menu to assist with testing
/// </summary>
public class DebugMenu : MonoBehaviour
{
	public GameEndlessRunner endlessRunner;				// Points to the endless runner instance the debug actions work on
	public GameObject contentNode;						// Content to toggle the display with

	public List<Button> gameButtons;					// Buttons to make interactable inside the game
	public List<Button> frontendButtons;				// Buttons to make interactable in the frontend

	public void Update()
	{
		// Skips the work while the panel is hidden.
		if (contentNode.activeInHierarchy)
		{
			foreach ( Button button in gameButtons )
			{
				// Game-only actions are enabled only during a run, frontend actions only outside
				// one.
				button.interactable = endlessRunner.isGameActive;
			}
			foreach ( Button button in frontendButtons )
			{
				button.interactable = !endlessRunner.isGameActive;
			}
		}
	}

	// Toggle the display
	public void ToggleDisplay()
	{
		contentNode.SetActive(!contentNode.activeSelf);
	}

	#region Character

	// Load into the game and skip to a bossfight
	public void SkipToBoss(int index)
	{
		// The int comes from the button and is cast unchecked, so it must match an existing boss
		// type.
		endlessRunner.SkipToBoss((BossDatabase.Type)index );
	}


	public void SkipToArea(int area)
	{
	}

	#endregion

	#region Editor

	// Add coins to the player balance
	public void AddCoins()
	{
		// Fixed grant of 1000 coins per press.
		PlayerSaveData.AddCurrency( PlayerSaveData.CurrencyType.Coins, 1000 );
	}

	// Reset save data
	public void ResetSaveData()
	{
		PlayerSaveData.ResetSaveData();
	}

	// Unlock all save data
	public void UnlockEverything()
	{
		GameData.UnlockEverything();
	}

	#endregion
}
