/*
 * Drives the title screen through the scripted Game harness: each test builds a Game, feeds it
 * commands such as "call", "key" and "wait" through Do, then checks the text Shown for a named
 * screen, the lines Printed, or the save file on disk. A bare game.Printed() call drops earlier
 * output, so only what the next step prints is checked. Many tests must answer the age gate first,
 * since the promo button and the featured video depend on that answer. Tests about carried-over
 * state pass one Game's save path to a second Game and check what the new start shows.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The title screen's jobs: start, age gate, settings, promo, debug menu and keys,
/// popups; then the rules they rest on.
/// </summary>
public class TitleTests
{
    /// <summary>
    /// Answers the age gate as over age; the answer is saved, and the promo button and featured
    /// video rest on it.
    /// </summary>
    const string OverAge = "call AgeGatePopup.OnOverAgePressed";

    [Fact]
    public void StartShowsTitleMusicAndFeaturedVideo()
    {
        using var game = new Game();
        Assert.Contains("audio: Play LBM_Music_MainMenu", game.Printed());
        Assert.Contains("UI/TitleScreen/PlayButton/Label: PLAY", game.Shown("TitleScreen"));
        // A fresh save has no notice badges on the title; they appear only after unlocks, as the
        // start-after-unlocks test shows.
        Assert.DoesNotContain("PushNotification", game.Shown("TitleScreen"));

        // The featured video needs both the fetched list and an age answer; waiting for the list
        // first makes the answer the step that shows it.
        game.WaitForVideoList();
        game.Do(OverAge);
        string title = game.Shown("TitleScreen");
        Assert.Contains("FeaturedVideo/Header: Trailer 1", title);
        Assert.Contains("FeaturedVideo/Body: The heroes of Gotham suit up for the big night.", title);
        Assert.NotNull(game.Active<TitleScreen>().featuredVideoThumbnail.sprite);
    }

    [Fact]
    public void AgeGateIsAskedOnANewSaveAndAgainFromSettings()
    {
        using var game = new Game();
        Assert.Contains("PopupAgeGate/OverAgeButton", game.Shown());
        Assert.DoesNotContain("PromoButton", game.Shown("TitleScreen"));

        // A popup stays shown until its out animation reports completion, so the test ends that
        // animation itself.
        game.Do(OverAge, "call AgeGatePopup.HideAnimationComplete");
        Assert.DoesNotContain("PopupAgeGate", game.Shown());
        Assert.Contains("TitleScreen/PromoButton/Label: MORE GAMES", game.Shown());
        Assert.Contains("save_over_age\t1", File.ReadAllText(game.saveFile));

        // Reopened from the settings, the gate offers the under-age answer as well.
        game.Do("call TitleScreen.LaunchSettings", "call SettingsMenu.TriggerAgeDialog");
        Assert.Contains("PopupAgeGate/UnderAgeButton", game.Shown());
        game.Do("call AgeGatePopup.OnUnderAgePressed");
        // The title is hidden, so only OnAgeChanged can have hidden its promo button.
        Assert.False(game.Active<SettingsMenu>().titleScreen.legoMovieGameButton.activeSelf);
        game.Do("call SettingsMenu.OnBackButtonPressed");
        Assert.DoesNotContain("PromoButton", game.Shown("TitleScreen"));
    }

    [Fact]
    public void SettingsToggleSoundChangeLanguageAndShowBilling()
    {
        using var game = new Game();
        game.Do(OverAge, "call TitleScreen.LaunchSettings");
        Assert.Contains("SettingsMenu/MusicButton/On/Text: ON", game.Shown("SettingsMenu"));

        // Clears earlier output so only the two toggles' audio lines are checked.
        game.Printed();
        game.Do("call SettingsMenu.ToggleMusic", "call SettingsMenu.ToggleSFX");
        string printed = game.Printed();
        Assert.Contains("audio: SetCategoryVolume Music 0", printed);
        Assert.Contains("audio: SetCategoryVolume SFX 0", printed);
        Assert.Contains("save_music_muted\t1", File.ReadAllText(game.saveFile));
        Assert.Contains("SettingsMenu/MusicButton/Off/Text: OFF", game.Shown("SettingsMenu"));
        Assert.Contains("SettingsMenu/SFXButton/Off/Text: OFF", game.Shown("SettingsMenu"));

        // One press from English moves to Nederlands, the next entry of the language table, and
        // the header is localised with it.
        game.Do("call SettingsMenu.OnLanguageButtonPressed");
        string settings = game.Shown("SettingsMenu");
        Assert.Contains("SettingsMenu/LanguageButton/Label: Nederlands", settings);
        Assert.Contains("SettingsMenu/Header: INSTELLINGEN", settings);

        game.Do("call SettingsMenu.OnBillingButtonPressed");
        // The billing popup is localised too: its header reads Billing under English.
        Assert.Contains("PopupGeneric/Header: Rechten", game.Shown("PopupGeneric"));

        game.Do("call SettingsMenu.OnBackButtonPressed");
        Assert.Empty(game.Shown("SettingsMenu"));
        // The chosen language stays in force after leaving the settings.
        Assert.Contains("TitleScreen/PlayButton/Label: SPELEN", game.Shown("TitleScreen"));
    }

    [Fact]
    public void PromoOpensTheStoreLinkAndGoesBack()
    {
        using var game = new Game();
        // The promo screen replaces the title rather than opening over it.
        game.Do(OverAge, "call TitleScreen.LegoMovieExperienceButtonPressed");
        Assert.Empty(game.Shown("TitleScreen"));
        Assert.Contains("PromoButton/Label: GET IT NOW", game.Shown("LegoPromo(Clone)"));

        game.Printed();
        // Only the link's scheme is checked, not its target.
        game.Do("call LegoMovieGamePromo.OnPromoButtonPressed");
        Assert.Contains("open url: https://", game.Printed());

        game.Do("call LegoMovieGamePromo.OnBackButtonPressed");
        Assert.Empty(game.Shown("LegoPromo(Clone)"));
        Assert.Contains("UI/TitleScreen/PlayButton/Label: PLAY", game.Shown("TitleScreen"));
    }

    [Fact]
    public void PhonesBackKeyAsksToQuitOnTheTitleAndLeavesTheSettings()
    {
        using var game = new Game();
        // On the title, Escape asks to quit; answering no and ending the out animation closes the
        // popup.
        game.Do(OverAge, "call AgeGatePopup.HideAnimationComplete", "key Escape");
        Assert.Contains("UI/PopupYesNo/Body: Do you want to quit?", game.Shown("PopupYesNo"));
        game.Do("call PopupGeneric.OnNoPressed", "call PopupGeneric.HideAnimationComplete");
        Assert.Empty(game.Shown("PopupYesNo"));

        // In the settings Escape acts as the back button, with no quit prompt; the next Escape is
        // on the title again and asks.
        game.Do("call TitleScreen.LaunchSettings", "key Escape");
        Assert.Empty(game.Shown("SettingsMenu"));
        Assert.Empty(game.Shown("PopupYesNo"));
        game.Do("key Escape", "call PopupGeneric.OnYesPressed");
        // The yes answer is seen through the host's quit flag.
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void DebugMenuAndKeysChangeTheSave()
    {
        using var game = new Game();
        game.Do("call DebugMenu.ToggleDisplay");
        Assert.Contains("DebugMenu/Content/AddCoins/Label", game.Shown("DebugMenu"));
        // The coin display reads 2000 after AddCoins and key I.
        game.Do("call DebugMenu.AddCoins", "key I");
        Assert.Equal("UI/CoinDisplay/Text: 2000", game.Shown("CoinDisplay"));
        game.Do("call DebugMenu.UnlockEverything");
        Assert.All(CharacterDatabase.GetCharacterData(), character => Assert.True(PlayerSaveData.IsCharacterUnlocked(character)));
        // ResetSaveData undoes the coins and the unlocks made above; the second toggle closes the
        // debug menu.
        game.Do("call DebugMenu.ResetSaveData", "call DebugMenu.ToggleDisplay");
        Assert.Equal("UI/CoinDisplay/Text: 0", game.Shown("CoinDisplay"));
        Assert.False(PlayerSaveData.IsCharacterUnlocked(CharacterDatabase.GetCharacterData()[1]));
        Assert.Empty(game.Shown("DebugMenu"));

        // Together these keys flag a part's store notice, mark the tutorial as shown and write a
        // completed entry to the save; key U then unlocks every part and key R removes the
        // tutorial mark and every completed entry.
        game.Do("key Y", "key T", "key Alpha9");
        Assert.True(PlayerSaveData.ShowPushNotification_Store_Part(VehiclePartDatabase.FindPart("chassis_catwomanbike")));
        Assert.True(PlayerSaveData.HasTutorialBeenDisplayed());
        Assert.Contains("_completed\t1", File.ReadAllText(game.saveFile));
        game.Do("key U");
        Assert.All(VehiclePartDatabase.PartList(), part => Assert.True(PlayerSaveData.IsVehiclePartUnlocked(part)));
        game.Do("key R");
        Assert.False(PlayerSaveData.HasTutorialBeenDisplayed());
        Assert.DoesNotContain("_completed", File.ReadAllText(game.saveFile));
    }

    [Fact]
    public void PopupsShowAndHideWhenTheirOutAnimationEnds()
    {
        // Offline, the featured button can only lead to the internet popup.
        using var game = new Game(offline: true);
        game.WaitForVideoList();
        game.Do(OverAge, "call AgeGatePopup.HideAnimationComplete", "call TitleScreen.OnFeaturedButtonPressed");
        Assert.Contains("PopupInternet/Body: No internet connection", game.Shown("PopupInternet"));
        // The internet popup is driven through PopupNeedCoins calls: Hide starts its out animation
        // and leaves it shown until HideAnimationComplete.
        game.Do("call PopupNeedCoins.Hide");
        Assert.NotEmpty(game.Shown("PopupInternet"));
        game.Do("call PopupNeedCoins.HideAnimationComplete");
        Assert.Empty(game.Shown("PopupInternet"));

        game.Do("call TitleScreen.LaunchSettings", "call SettingsMenu.OnBillingButtonPressed");
        Assert.Contains("PopupGeneric/Header: Billing", game.Shown("PopupGeneric"));
        // The generic popup follows the same two steps: the no answer starts hiding, the
        // animation's end removes it.
        game.Do("call PopupGeneric.OnNoPressed");
        Assert.NotEmpty(game.Shown("PopupGeneric"));
        game.Do("call PopupGeneric.HideAnimationComplete");
        Assert.Empty(game.Shown("PopupGeneric"));

        // With no coins on this fresh save, buying the headstart opens the need-coins popup
        // instead.
        game.Do("call SettingsMenu.OnBackButtonPressed", "call TitleScreen.LaunchCostumeSelect", "call CostumeSelect.LaunchVehicleSelect", "call Builder.PurchaseHeadstart");
        Assert.Contains("PopupNeedCoins/Body: Not enough coins", game.Shown("PopupNeedCoins"));
        game.Do("call PopupNeedCoins.Hide", "call PopupNeedCoins.HideAnimationComplete");
        Assert.Empty(game.Shown("PopupNeedCoins"));
    }

    //-----------------------------------------------------------------------------------
    // Rules

    [Fact]
    public void FeaturedVideoNeedsInternetAndAgeOrStreamingConsent()
    {
        // Without internet the featured video stays hidden even after an over-age answer.
        using (var offline = new Game(offline: true))
        {
            offline.WaitForVideoList();
            offline.Do(OverAge);
            Assert.DoesNotContain("FeaturedVideo", offline.Shown("TitleScreen"));
        }
        using var game = new Game();
        game.WaitForVideoList();
        // Under age, the video needs streaming consent; granted straight in the save, the title
        // picks it up after a short wait with no other call.
        game.Do("call AgeGatePopup.OnUnderAgePressed");
        Assert.DoesNotContain("FeaturedVideo", game.Shown("TitleScreen"));
        PlayerSaveData.AllowVideoStreaming(true);
        game.Do("wait 0.1");
        Assert.Contains("FeaturedVideo/Header: Trailer 1", game.Shown("TitleScreen"));
    }

    [Fact]
    public void SavedAnswersAndNewPartsFollowIntoTheNextStart()
    {
        string saveFile;
        using (var first = new Game())
        {
            saveFile = first.saveFile;
            // The age answer and the parts newly unlocked here are saved, so the next start skips
            // the gate and badges the store and builder buttons with "!".
            first.Do(OverAge, "call DebugMenu.UnlockEverything");
        }
        using var game = new Game(saveFile: saveFile);
        Assert.DoesNotContain("PopupAgeGate", game.Shown());
        string title = game.Shown("TitleScreen");
        Assert.Contains("StoreButton/PushNotification/Text: !", title);
        Assert.Contains("BuilderButton/PushNotification/Text: !", title);
    }

    [Fact]
    public void LanguageCyclesThroughTheTableAndMutesVoiceOverButEnglish()
    {
        using var game = new Game();
        game.Do(OverAge, "call TitleScreen.LaunchSettings");
        game.Printed();
        // The language table holds three entries in the order English, Nederlands, Français;
        // leaving English mutes voice-over and coming back to it restores the volume.
        game.Do("call SettingsMenu.OnLanguageButtonPressed");
        Assert.Contains("audio: SetCategoryVolume VO 0", game.Printed());
        game.Do("call SettingsMenu.OnLanguageButtonPressed");
        Assert.Contains("LanguageButton/Label: Français", game.Shown("SettingsMenu"));
        game.Do("call SettingsMenu.OnLanguageButtonPressed");
        Assert.Contains("LanguageButton/Label: English", game.Shown("SettingsMenu"));
        Assert.Contains("audio: SetCategoryVolume VO 1", game.Printed());
        Assert.Contains("SettingsMenu/Header: SETTINGS", game.Shown("SettingsMenu"));
    }

    [Fact]
    public void DebugButtonsServeTheFrontendOutsideARun()
    {
        using var game = new Game();
        game.Do("call DebugMenu.ToggleDisplay");
        DebugMenu debug = game.Active<DebugMenu>();
        // Outside a run only the frontend buttons can be pressed; the game buttons stay disabled.
        Assert.All(debug.frontendButtons, button => Assert.True(button.interactable));
        Assert.All(debug.gameButtons, button => Assert.False(button.interactable));
    }
}
