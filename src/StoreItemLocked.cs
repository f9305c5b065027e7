/*
 * Fills a store entry for a vehicle part the player has not unlocked. It shows the part icon and,
 * only when the part's goal is the current one, the translated goal description; otherwise it
 * shows a masked placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreItemLocked : MonoBehaviour
{
	public Text unlockRequirement;
	public Image icon;

	public void Initialise(VehiclePart part)
	{
		GoalDatabase.GoalData goal = GoalDatabase.FindGoalForVehiclePart(part);
		if (goal != null)
		{
			string description = GoalDatabase.BuildGoalDescription(goal);

			if (GoalDatabase.IsCurrentGoal(goal))
			{
				unlockRequirement.text = LocManager.Translate(description, LocManager.Category.Game);
			}
			else
			{
				unlockRequirement.text = "????????";
			}
		}
		else
		{
			// A part with no goal still gets its icon and the masked text, so the entry is not
			// left blank.
			Debug.Log("could not find goal for part: " + part.uuid);
			unlockRequirement.text = "????????";
		}
		icon.sprite = part.icon;
	}
}
