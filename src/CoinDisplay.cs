using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin display that is shown in the select screens
/// </summary>
public class CoinDisplay : MonoBehaviour
{
	/// <summary>
	/// Holds the most recently awoken instance; Show and Hide fail with no CoinDisplay in the
	/// scene.
	/// </summary>
	private static CoinDisplay instance;						// Points back to the first instance of this class that was initialised

	public Text displayText;									// Text object that is used for the coin display
	/// <summary>
	/// Starts at -1 so the first Update always writes the text, since a real balance is never
	/// negative.
	/// </summary>
	private int currentDisplayValue = -1;						// Currently display value

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Update()
	{
		// Only update if cache value is incorrect
		int coinCount = PlayerSaveData.GetCurrency(PlayerSaveData.CurrencyType.Coins);
		if (coinCount != currentDisplayValue)
		{
			displayText.text = coinCount.ToString();
			currentDisplayValue = coinCount;
		}
	}

	// Show gameobject
	public static void Show()
	{
		instance.gameObject.SetActive(true);
	}

	// Hide gameobject
	public static void Hide()
	{
		instance.gameObject.SetActive(false);
	}
}
