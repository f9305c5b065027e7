/*
 * Settings screen opened from the title screen behind a fade, with toggles for music and sound
 * effects, a language button, an age-gate trigger and a legal notice. Launch fades out; the fade
 * callback lifts the fade, activates the menu and syncs the language label and toggle icons with
 * saved data. Back hides the menu and returns to the title screen at once, without a fade.
 */
using UnityEngine;
using UnityEngine.UI;
using TORVONO;

public class SettingsMenu : MonoBehaviour {

    public TitleScreen titleScreen;
    public Text languageButtonText;

    public GameObject musicOn;
    public GameObject musicOff;

    public GameObject sfxOn;
    public GameObject sfxOff;

    public GameObject billingButton;

    public AgeGatePopup popupAgeGate;


    public void Launch()
    {
        FullScreenFadeOut.Show(SettingsMenuOnFadeOutComplete);
    }

    public void SettingsMenuOnFadeOutComplete()
    {
        FullScreenFadeOut.Hide(null);
        gameObject.SetActive(true);

        // The label is optional; a null reference just skips it.
        if (languageButtonText != null)
        {
            languageButtonText.text = LocManager.CurrentLanguageName();
        }

        musicOn.SetActive(!PlayerSaveData.IsMusicMuted());
        musicOff.SetActive(!musicOn.activeSelf);

        sfxOn.SetActive(!PlayerSaveData.IsSFXMuted());
        sfxOff.SetActive(!sfxOn.activeSelf);
    }

    public void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButtonPressed();
        }
    }

    public void OnBackButtonPressed()
    {
        gameObject.SetActive(false);
		titleScreen.ReturnFromUIScreen();
        AudioController.Play("UI_Back");
    }

    public void OnLanguageButtonPressed()
    {
        // Language switching relies on a LocNotifier on this same object; without one the button
        // does nothing.
        LocNotifier locNotifier = GetComponent<LocNotifier>();

        if (locNotifier != null)
        {
            locNotifier.ChangeToNextLanguage();
            // Text is refreshed right after the change so visible labels switch language at once.
            locNotifier.RefreshAllLocalizedText();
            if (languageButtonText != null)
            {
                languageButtonText.text = LocManager.CurrentLanguageName();
            }
            // Voice-over is only touched while sound effects are on, since muting already set it
            // to zero; it plays only in English.
            if (!PlayerSaveData.IsSFXMuted())
            {
                AudioController.SetCategoryVolume("VO", (LocManager.Instance.CurrentLanguage != LocManager.Languages.English) ? 0f : 1f );
            }
        }
    }

    public void OnBillingButtonPressed()
    {
        // The three legal lines are each translated and joined with line breaks into one body for
        // the generic popup.
        string body = LocManager.Translate("TM & © 2017 Callezo Bros. Entertainment Inc. and DC Comics. ALL RIGHTS RESERVED.", LocManager.Category.Game) + "\n";
        body += LocManager.Translate("LEGO, the LEGO logo, the minifigure and the brick and knob configuration are trademarks of The LEGO Group. © 2017 The LEGO Group. Used with permission. All rights reserved.", LocManager.Category.Game) + "\n";
        body += LocManager.Translate("BATMAN and all related characters and elements © & ™ DC Comics.", LocManager.Category.Game);

        LegoBatmanUI.ShowPopupGeneric("Billing", body);
    }

    public void ToggleMusic()
    {
		PlayerSaveData.MuteMusic(!PlayerSaveData.IsMusicMuted());
        AudioController.SetCategoryVolume("Music", PlayerSaveData.IsMusicMuted() ? 0.0f : 1.0f);
        musicOn.SetActive(!PlayerSaveData.IsMusicMuted());
        musicOff.SetActive(!musicOn.activeSelf);
    }

    public void ToggleSFX()
    {
        // Flips the saved flag and applies it to four audio categories at once.
        PlayerSaveData.MuteSFX(!PlayerSaveData.IsSFXMuted());
        bool mute = PlayerSaveData.IsSFXMuted();
        AudioController.SetCategoryVolume("SFX", mute ? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("VO", mute ? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("UI", mute ? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("Pickups", mute ? 0.0f : 1.0f);
        sfxOn.SetActive(!PlayerSaveData.IsSFXMuted());
        sfxOff.SetActive(!sfxOn.activeSelf);
    }

    public void TriggerAgeDialog()
    {
        popupAgeGate.Show();
    }
}
