using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One goal row: its description, reward and progress bar. Used for the goal-complete notice on
/// the HUD and for the goal lists of the pause menu and the end of round.
/// </summary>
public class HUDGoalDisplay : MonoBehaviour
{
    public Text descriptionText;
    public Text rewardText;
    public Text progressText;
    public Transform progressBar;
    public GameObject completedNode;
    // Progress bar fill per second while animating.
    public float fillSpeed = 0.5f;

    private float displayedProgress;
    private float targetProgress;

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// With animateProgress the bar fills from the goal's progress at the start of the round to its
    /// progress now; otherwise it shows the progress now at once.
    /// </summary>
    public void Initialise(GoalDatabase.GoalData goal, bool animateProgress)
    {
        descriptionText.text = GoalDatabase.BuildGoalDescription(goal);
        rewardText.text = GoalDatabase.BuildRewardDescription(goal);
        completedNode.SetActive(goal.completed);

        targetProgress = goal.completed ? 1.0f : Mathf.Clamp01(GoalDatabase.CompletionPercentage(goal));
        displayedProgress = animateProgress ? Mathf.Clamp01(GoalDatabase.CompletionPercentageAtStartOfRound(goal)) : targetProgress;
        ShowProgress();
    }

    //-----------------------------------------------------------------------------------

    void Update()
    {
        if (displayedProgress != targetProgress)
        {
            displayedProgress = Mathf.MoveTowards(displayedProgress, targetProgress, fillSpeed * Time.deltaTime);
            ShowProgress();
        }
    }

    //-----------------------------------------------------------------------------------

    private void ShowProgress()
    {
        Vector3 scale = progressBar.localScale;
        progressBar.localScale = new Vector3(displayedProgress, scale.y, scale.z);
        progressText.text = Mathf.FloorToInt(displayedProgress * 100.0f) + "%";
    }
}
