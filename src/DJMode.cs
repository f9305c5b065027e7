using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The continue minigame after a death: tap the beats fast enough before the time runs out to
/// carry on the run.
/// </summary>
public class DJMode : MonoBehaviour
{
    public Text timerText;
    public Text hitsText;

    // Seconds the player has to reach the target.
    public float duration = 5.0f;
    // Hits needed on the first continue; each continue already used adds hitsPerContinueUsed.
    public int hitsToWin = 10;
    public int hitsPerContinueUsed = 5;

    private Action<bool> onComplete;
    private DJModeBackground background;
    private float elapsed;
    private int hits;
    private int targetHits;
    private bool isRunning;

    //-----------------------------------------------------------------------------------

    public void Launch(Action<bool> onComplete, DJModeBackground background, int continuesUsed)
    {
        this.onComplete = onComplete;
        this.background = background;

        elapsed = 0.0f;
        hits = 0;
        targetHits = hitsToWin + continuesUsed * hitsPerContinueUsed;
        isRunning = true;

        gameObject.SetActive(true);
        background.gameObject.SetActive(true);
        TutorialScreens.ToggleDJModeOverlay(true);
        UpdateDisplay();
    }

    //-----------------------------------------------------------------------------------

    void Update()
    {
        if (!isRunning)
        {
            return;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                Tap();
            }
        }

        // A tap above may already have finished the game.
        if (!isRunning)
        {
            return;
        }

        elapsed += Time.deltaTime;
        UpdateDisplay();
        if (elapsed >= duration)
        {
            Finish(false);
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// One beat hit; the game is won as soon as the target is reached.
    /// </summary>
    public void Tap()
    {
        if (!isRunning)
        {
            return;
        }

        hits++;
        UpdateDisplay();
        if (hits >= targetHits)
        {
            Finish(true);
        }
    }

    //-----------------------------------------------------------------------------------

    private void UpdateDisplay()
    {
        timerText.text = Mathf.CeilToInt(Mathf.Max(0.0f, duration - elapsed)).ToString();
        hitsText.text = hits + "/" + targetHits;
    }

    //-----------------------------------------------------------------------------------

    private void Finish(bool success)
    {
        isRunning = false;

        TutorialScreens.ToggleDJModeOverlay(false);
        TutorialScreens.Hide();
        background.gameObject.SetActive(false);
        gameObject.SetActive(false);

        onComplete(success);
    }
}
