/*
 * Pause overlay that stores three callbacks from its caller, pauses all audio on open and rebuilds
 * a list of current goals each time it opens. Each button runs its callback if one was given, then
 * hides the menu and resumes audio, so the callback runs before the menu disappears. The music and
 * sound toggles write the mute flags to saved data, apply them to audio category volumes and flip
 * the on/off icons.
 */
using UnityEngine;
using TORVONO;
using System.Collections.Generic;

public class PauseMenu : MonoBehaviour
{
    public delegate void PauseMenuCallback();

    PauseMenuCallback restartCallback;
    PauseMenuCallback resumeCallback;
    PauseMenuCallback homeCallback;

    public GameObject sfxOn;
    public GameObject sfxOff;

    public GameObject musicOn;
    public GameObject musicOff;

    public GameObject goalsPrefab;
    public GameObject goalsContainer;

    /// <summary>
    /// Any callback may be null; its button then only closes the menu.
    /// </summary>
    public void Launch(PauseMenuCallback restartCallback, PauseMenuCallback resumeCallback, PauseMenuCallback homeCallback)
    {
        this.restartCallback = restartCallback;
        this.resumeCallback = resumeCallback;
        this.homeCallback = homeCallback;

        gameObject.SetActive(true);
        AudioController.PauseAll(0.2f);
        AudioController.Play("UI_SelectItem");

        sfxOn.SetActive(!PlayerSaveData.IsSFXMuted());
        // The off icon is always set opposite to the on icon's state just assigned.
        sfxOff.SetActive(!sfxOn.activeSelf);

        musicOn.SetActive(!PlayerSaveData.IsMusicMuted());
        musicOff.SetActive(!musicOn.activeSelf);

        // When no goal prefab is assigned, the container is left untouched.
        if (goalsPrefab != null)
        {
            // Old entries are cleared first so reopening the menu does not stack duplicates.
            UnityUtil.DestroyAllChildren(goalsContainer, false);

            List<GoalDatabase.GoalData> goals = GoalDatabase.CurrentGoals();
            if (goals != null && goals.Count > 0)
            {
                foreach (GoalDatabase.GoalData goal in goals)
                {
                    GameObject go = Instantiate(goalsPrefab);
                    go.transform.SetParent(goalsContainer.transform, false);
                    go.GetComponent<HUDGoalDisplay>().Initialise(goal, false);
                }
            }
        }

        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_MenuSection_Pause");
    }

    public void Update()
    {
        // The Android back key resumes play rather than going home.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            ResumeButtonPressed();
        }
    }

    public void RestartButtonPressed()
    {
        if(restartCallback != null)
        {
            restartCallback.Invoke();
        }

        gameObject.SetActive(false);
        AudioController.Play("UI_SelectItem");
        AudioController.UnpauseAll(0.3f);
    }

    public void ResumeButtonPressed()
    {
        if (resumeCallback != null)
        {
            resumeCallback.Invoke();
        }

        gameObject.SetActive(false);
        AudioController.Play("UI_SelectItem");
        AudioController.UnpauseAll(0.3f);
    }

    public void HomeButtonPressed()
    {
        if (homeCallback != null)
        {
            homeCallback.Invoke();
        }

        gameObject.SetActive(false);
        AudioController.Play("UI_SelectItem");
        AudioController.UnpauseAll(0.3f);
    }

    public void ToggleMusic()
    {
        // Flips the saved flag, then reads it back to set the music volume to 0 or 1.
        PlayerSaveData.MuteMusic(!PlayerSaveData.IsMusicMuted());
        AudioController.SetCategoryVolume("Music", PlayerSaveData.IsMusicMuted() ? 0.0f : 1.0f);
        musicOn.SetActive(!PlayerSaveData.IsMusicMuted());
        musicOff.SetActive(!musicOn.activeSelf);
    }

    public void ToggleSFX()
    {
        // One saved flag controls four audio categories at once.
        PlayerSaveData.MuteSFX(!PlayerSaveData.IsSFXMuted());
        bool mute = PlayerSaveData.IsSFXMuted();
        AudioController.SetCategoryVolume("SFX", mute ? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("VO", mute ? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("UI", mute ? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("Pickups", mute ? 0.0f : 1.0f);
        sfxOn.SetActive(!PlayerSaveData.IsSFXMuted());
        sfxOff.SetActive(!sfxOn.activeSelf);
        // After the mute is applied, voice-over is forced silent whenever the language is not
        // English, so turning sound effects back on never restores voice lines in other languages.
        if (LocManager.Instance.CurrentLanguage != LocManager.Languages.English)
        {
            AudioController.SetCategoryVolume("VO", 0f);
        }
    }
}
