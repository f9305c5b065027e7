/*
 * Launch stores the two callbacks, ends the round in GoalDatabase for the player, then activates
 * this screen and its 3D background and fills in the distance, studs, goal rows and coin display.
 * Restart and Quit each play a sound and fade to black. When the fade finishes, the screen closes,
 * the stored callback runs and the screen fades back in. Store hides the coin display and passes
 * this object to the store, which brings the screen back through ReturnFromStore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End-of-round screen: the run's distance and studs, the current goals and the coin balance,
/// with restart, quit and store buttons.
/// </summary>
public class EOR : MonoBehaviour
{
    public Text distanceText;
    public Text studsText;

    public GameObject goalsPrefab;
    public GameObject goalsContainer;

    /// <summary>
    /// Set on each Launch and called only after the fade to black completes.
    /// </summary>
    private Action onRestart;
    private Action onQuit;

    //-----------------------------------------------------------------------------------

    public void Launch(Player player, Action onRestart, Action onQuit)
    {
        this.onRestart = onRestart;
        this.onQuit = onQuit;

        // Comes before ShowGoals, which reads CurrentGoals after the round has been ended.
        GoalDatabase.EndRound(player);

        gameObject.SetActive(true);
        UI3DBackgrounds.InitialiseEOR();

        // Floored, so a distance of 123.9 shows as 123m.
        distanceText.text = Mathf.FloorToInt(player.distance) + "m";
        studsText.text = player.studs.ToString();
        ShowGoals();
        CoinDisplay.Show();
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The rows are rebuilt each time, so a goal completed in the store shows as done on return.
    /// </summary>
    private void ShowGoals()
    {
        // Clears rows from an earlier call so none are duplicated.
        UnityUtil.DestroyAllChildren(goalsContainer, false);

        List<GoalDatabase.GoalData> goals = GoalDatabase.CurrentGoals();
        // With no goals the container is simply left empty.
        if (goals != null)
        {
            foreach (GoalDatabase.GoalData goal in goals)
            {
                GameObject go = Instantiate(goalsPrefab);
                // False keeps the row's local layout relative to the container.
                go.transform.SetParent(goalsContainer.transform, false);
                go.GetComponent<HUDGoalDisplay>().Initialise(goal, true);
            }
        }
    }

    //-----------------------------------------------------------------------------------

    public void Restart()
    {
        AudioController.Play("UI_Select");
        FullScreenFadeOut.Show(RestartFadeComplete);
    }

    //-----------------------------------------------------------------------------------

    private void RestartFadeComplete()
    {
        // Close clears the rows and the background before the callback runs, and the fade back
        // takes no callback.
        Close();
        onRestart();
        FullScreenFadeOut.Hide(null);
    }

    //-----------------------------------------------------------------------------------

    public void Quit()
    {
        AudioController.Play("UI_Back");
        FullScreenFadeOut.Show(QuitFadeComplete);
    }

    //-----------------------------------------------------------------------------------

    private void QuitFadeComplete()
    {
        Close();
        onQuit();
        FullScreenFadeOut.Hide(null);
    }

    //-----------------------------------------------------------------------------------

    public void Store()
    {
        // ReturnFromStore shows the coin display again.
        CoinDisplay.Hide();
        AudioController.Play("UI_Select");
        LegoBatmanUI.LaunchStore(StoreScreen.PreviousScreen.EOR, gameObject);
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The store hides this screen when it opens and calls this under its fade when it closes.
    /// </summary>
    public void ReturnFromStore()
    {
        gameObject.SetActive(true);
        ShowGoals();
        CoinDisplay.Show();
    }

    //-----------------------------------------------------------------------------------

    private void Close()
    {
        UnityUtil.DestroyAllChildren(goalsContainer, false);
        UI3DBackgrounds.DestroyEOR();
        gameObject.SetActive(false);
    }
}
