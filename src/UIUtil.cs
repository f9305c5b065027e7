using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class UIUtil
{
	/// <summary>
	/// Shows the translated rarity name in the rarity's colour: white for common parts, blue for
	/// rare and magenta for epic.
	/// </summary>
	public static void InitialiseRarity(Text text, VehiclePart.Rarity rarity)
	{
		text.text = LocManager.Translate(rarity.ToString().ToUpper(), LocManager.Category.Game);
		switch (rarity)
		{
			case VehiclePart.Rarity.Rare:
				text.color = Color.blue;
				break;
			case VehiclePart.Rarity.Epic:
				text.color = Color.magenta;
				break;
			default:
				text.color = Color.white;
				break;
		}
	}

	/// <summary>
	/// Lights the first count stars. Plain stars are shown or hidden; with useOnOffChildren each
	/// star stays and shows its child 0 when lit or its child 1 when not, as the costume select
	/// stars are laid out.
	/// </summary>
	public static void InitialiseStarRating(List<GameObject> stars, int count, bool useOnOffChildren)
	{
		for (int i = 0; i < stars.Count; i++)
		{
			bool on = i < count;
			if (useOnOffChildren)
			{
				stars[i].SetActive(true);
				stars[i].transform.GetChild(0).SetActive(on);
				stars[i].transform.GetChild(1).SetActive(!on);
			}
			else
			{
				stars[i].SetActive(on);
			}
		}
	}
}
