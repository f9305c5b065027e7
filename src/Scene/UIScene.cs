using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menus' part of the scene: the UI root with its cameras, screens, popups and overlays, the
/// video database and subtitles, the 3D backgrounds and skyboxes, and the prefabs they load from
/// "UI/...". Art is left blank; buttons are a Button with a text label.
/// </summary>
public static class UIScene
{
    /// <summary>
    /// The prefabs loaded by UI3DBackgrounds, UISkyboxSwitcher and the title's promo button.
    /// </summary>
    public static void RegisterPrefabs()
    {
        GameObject costumeSelectBackground = new GameObject("CostumeSelectBackground");
        costumeSelectBackground.AddComponent<CostumeSelectBackground>().carousel = Child(costumeSelectBackground.transform, "Carousel");
        Resources.Register("UI/CostumeSelectBackground", costumeSelectBackground);

        GameObject eorBackground = new GameObject("EORBackground");
        eorBackground.AddComponent<EORBackground>();
        Resources.Register("UI/EORBackground", eorBackground);

        GameObject djBackground = new GameObject("DJModeBackground");
        djBackground.AddComponent<DJModeBackground>();
        Resources.Register("UI/DJModeBackground", djBackground);

        Resources.Register("UI/CutsceneBackground", new GameObject("CutsceneBackground"));
        Resources.Register("UI/BuilderSkybox", new GameObject("BuilderSkybox"));
        Resources.Register("UI/ToyViewerSkybox", new GameObject("ToyViewerSkybox"));

        GameObject promo = new GameObject("LegoPromo");
        promo.AddComponent<LegoMovieGamePromo>();
        Label(promo.transform, "Header", "MORE GAMES", true);
        MakeButton(promo.transform, "PromoButton", "GET IT NOW");
        MakeButton(promo.transform, "BackButton", "BACK");
        Resources.Register("UI/LegoPromo", promo);
    }

    /// <summary>
    /// The UI root. Its children before insertSubscreensAfter are the scene's screens; those after
    /// it (coins, debug menu, video player, popups, fade) stay drawn over added subscreens.
    /// </summary>
    public static GameObject Build(string videoListUrl)
    {
        GameObject root = new GameObject("UI");
        LegoBatmanUI ui = root.AddComponent<LegoBatmanUI>();

        // Cameras: the rotating one is switched on by the model viewers.
        GameObject rotatingCamera = Child(root.transform, "ModelViewerRotatingCamera", false);
        ui.modelViewerRotatingCamera = rotatingCamera.AddComponent<Camera>();
        ui.modelViewerUICamera = Child(root.transform, "ModelViewerUICamera").AddComponent<Camera>();
        ui.uiCamera3D = Child(root.transform, "UICamera3D").AddComponent<Camera>();

        // Managers
        UI3DBackgrounds backgrounds = Child(root.transform, "UI3DBackgrounds").AddComponent<UI3DBackgrounds>();
        backgrounds.costumeSelectBackgroundPrefabName = "CostumeSelectBackground";
        backgrounds.eorBackgroundPrefabName = "EORBackground";
        backgrounds.djBackgroundPrefabName = "DJModeBackground";
        backgrounds.cutsceneBackgroundPrefabName = "CutsceneBackground";

        UISkyboxSwitcher skyboxes = Child(root.transform, "UISkyboxSwitcher").AddComponent<UISkyboxSwitcher>();
        skyboxes.builderSkyboxPrefabName = "BuilderSkybox";
        skyboxes.toyviewerSkyboxPrefabName = "ToyViewerSkybox";

        VideoDatabase videoDatabase = Child(root.transform, "VideoDatabase").AddComponent<VideoDatabase>();
        if (videoListUrl != null)
        {
            videoDatabase.databaseURL = videoListUrl;
        }
        else
        {
            videoDatabase.loadLocalDatabase = true;
            videoDatabase.localDatabase = Resources.Load<TextAsset>("VideoDatabase");
        }

        Subtitles subtitles = Child(root.transform, "Subtitles").AddComponent<Subtitles>();
        subtitles.subtitlesData = new List<SubtitlesData>();
        subtitles.subtitlesData.Add(new SubtitlesData { videoID = "cave360", sourceFile = Resources.Load<TextAsset>("Subtitles") });

        // Screens
        TitleScreen title = BuildTitleScreen(root.transform);
        title.rotatingCamera = ui.modelViewerRotatingCamera;
        SettingsMenu settings = BuildSettings(root.transform);
        settings.titleScreen = title;
        title.settingsMenu = settings;
        ui.store = MenuScreens.BuildStore(root.transform);
        MenuScreens.BuildSceneObjects(root.transform);
        ui.insertSubscreensAfter = Child(root.transform, "Subscreens");

        // Overlays, in drawing order
        GameObject coins = Child(root.transform, "CoinDisplay");
        coins.AddComponent<CoinDisplay>().displayText = Label(coins.transform, "Text", "", false);

        BuildDebugMenu(root.transform);

        GameObject video360 = Child(root.transform, "Video360", false);
        videoDatabase.video360Button = video360.AddComponent<Video360Button>();
        subtitles.displayText = Label(video360.transform, "Subtitle", "", false);
        MakeButton(video360.transform, "CloseButton", "BACK");

        ui.popupGeneric = BuildPopupGeneric(root.transform, "PopupGeneric");
        ui.popupYesNo = BuildPopupYesNo(root.transform);
        ui.popupNeedCoins = BuildPopupNeedCoins(root.transform, "PopupNeedCoins", "Not enough coins");
        ui.popupInternet = BuildPopupNeedCoins(root.transform, "PopupInternet", "No internet connection");
        ui.popupAgeGate = BuildAgeGate(root.transform);
        settings.popupAgeGate = ui.popupAgeGate;

        GameObject fade = Child(root.transform, "FullScreenFadeOut");
        FullScreenFadeOut fadeOut = fade.AddComponent<FullScreenFadeOut>();
        fadeOut.canvasGroup = fade.AddComponent<CanvasGroup>();
        fadeOut.canvasGroup.alpha = 0.0f;
        fadeOut.loadingIndicator = Child(fade.transform, "Loading", false);
        Label(fadeOut.loadingIndicator.transform, "Text", "LOADING", true);

        return root;
    }

    //-----------------------------------------------------------------------------------

    static TitleScreen BuildTitleScreen(Transform parent)
    {
        GameObject screen = Child(parent, "TitleScreen");
        screen.AddComponent<Animator>();
        TitleScreen title = screen.AddComponent<TitleScreen>();
        title.builderPrefabName = "Builder";
        title.characterBioPrefabName = "CharacterBio";
        title.costumeSelectPrefabName = "CostumeSelect";
        title.movieMenuPrefabName = "MovieMenu";
        title.legoPromoPrefabName = "LegoPromo";
        title.toyViewerPrefabName = "ToyViewer";

        MakeButton(screen.transform, "PlayButton", "PLAY");
        GameObject store = MakeButton(screen.transform, "StoreButton", "STORE");
        title.pushNotificationIcon_Store = Child(store.transform, "PushNotification", false);
        Label(title.pushNotificationIcon_Store.transform, "Text", "!", false);
        GameObject builder = MakeButton(screen.transform, "BuilderButton", "BUILDER");
        title.pushNotificationIcon_Builder = Child(builder.transform, "PushNotification", false);
        Label(title.pushNotificationIcon_Builder.transform, "Text", "!", false);
        MakeButton(screen.transform, "VideosButton", "VIDEOS");
        MakeButton(screen.transform, "ToysButton", "TOYS");
        MakeButton(screen.transform, "SettingsButton", "SETTINGS");

        // Shown only to a player who answered the age gate as over age.
        title.legoMovieGameButton = MakeButton(screen.transform, "PromoButton", "MORE GAMES");
        title.legoMovieGameButton.SetActive(false);
        title.legoMovieGameButton.AddComponent<AgeGateButtonDisabler>();

        GameObject featured = Child(screen.transform, "FeaturedVideo", false);
        featured.AddComponent<Button>();
        title.featuredVideoButton = featured;
        title.featuredVideoAnimator = featured.AddComponent<Animator>();
        title.featuredVideoHeader = Label(featured.transform, "Header", "", false);
        title.featuredVideoBody = Label(featured.transform, "Body", "", false);
        title.featuredVideoThumbnail = Child(featured.transform, "Thumbnail").AddComponent<Image>();
        return title;
    }

    //-----------------------------------------------------------------------------------

    static SettingsMenu BuildSettings(Transform parent)
    {
        GameObject screen = Child(parent, "SettingsMenu", false);
        SettingsMenu settings = screen.AddComponent<SettingsMenu>();
        screen.AddComponent<LocNotifier>();
        Label(screen.transform, "Header", "SETTINGS", true);

        GameObject music = MakeButton(screen.transform, "MusicButton", "MUSIC");
        settings.musicOn = Child(music.transform, "On");
        Label(settings.musicOn.transform, "Text", "ON", false);
        settings.musicOff = Child(music.transform, "Off", false);
        Label(settings.musicOff.transform, "Text", "OFF", false);

        GameObject sfx = MakeButton(screen.transform, "SFXButton", "SFX");
        settings.sfxOn = Child(sfx.transform, "On");
        Label(settings.sfxOn.transform, "Text", "ON", false);
        settings.sfxOff = Child(sfx.transform, "Off", false);
        Label(settings.sfxOff.transform, "Text", "OFF", false);

        GameObject language = MakeButton(screen.transform, "LanguageButton", null);
        settings.languageButtonText = Label(language.transform, "Label", "English", false);

        settings.billingButton = MakeButton(screen.transform, "BillingButton", "Billing");
        MakeButton(screen.transform, "AgeButton", "AGE");
        MakeButton(screen.transform, "BackButton", "BACK");
        return settings;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Game buttons skip to each boss during a round; frontend buttons change the save.
    /// </summary>
    static void BuildDebugMenu(Transform parent)
    {
        GameObject menu = Child(parent, "DebugMenu");
        DebugMenu debug = menu.AddComponent<DebugMenu>();
        MakeButton(menu.transform, "ToggleButton", null);
        debug.contentNode = Child(menu.transform, "Content", false);

        debug.gameButtons = new List<Button>();
        foreach (BossDatabase.Type boss in System.Enum.GetValues(typeof(BossDatabase.Type)))
        {
            debug.gameButtons.Add(MakeButton(debug.contentNode.transform, "SkipTo" + boss, "Boss: " + boss).GetComponent<Button>());
        }
        debug.frontendButtons = new List<Button>();
        debug.frontendButtons.Add(MakeButton(debug.contentNode.transform, "AddCoins", "+1000 coins").GetComponent<Button>());
        debug.frontendButtons.Add(MakeButton(debug.contentNode.transform, "ResetSave", "Reset save").GetComponent<Button>());
        debug.frontendButtons.Add(MakeButton(debug.contentNode.transform, "UnlockEverything", "Unlock everything").GetComponent<Button>());

        // The round is built before the UI.
        foreach (GameObject sceneRoot in EngineHost.SceneRoots())
        {
            if (debug.endlessRunner == null)
            {
                debug.endlessRunner = sceneRoot.GetComponentInChildren<GameEndlessRunner>(true);
            }
        }
    }

    //-----------------------------------------------------------------------------------

    static PopupGeneric BuildPopupGeneric(Transform parent, string name)
    {
        GameObject popup = Child(parent, name, false);
        PopupGeneric generic = popup.AddComponent<PopupGeneric>();
        generic.animator = popup.AddComponent<Animator>();
        generic.header = Label(popup.transform, "Header", "", false);
        generic.body = Label(popup.transform, "Body", "", false);
        MakeButton(popup.transform, "OKButton", "OK");
        return generic;
    }

    static PopupGeneric BuildPopupYesNo(Transform parent)
    {
        GameObject popup = Child(parent, "PopupYesNo", false);
        PopupGeneric yesNo = popup.AddComponent<PopupGeneric>();
        yesNo.animator = popup.AddComponent<Animator>();
        yesNo.header = Label(popup.transform, "Header", "QUIT", true);
        yesNo.body = Label(popup.transform, "Body", "Do you want to quit?", true);
        MakeButton(popup.transform, "YesButton", "YES");
        MakeButton(popup.transform, "NoButton", "NO");
        return yesNo;
    }

    static PopupNeedCoins BuildPopupNeedCoins(Transform parent, string name, string message)
    {
        GameObject popup = Child(parent, name, false);
        PopupNeedCoins needCoins = popup.AddComponent<PopupNeedCoins>();
        needCoins.animator = popup.AddComponent<Animator>();
        Label(popup.transform, "Body", message, true);
        MakeButton(popup.transform, "OKButton", "OK");
        return needCoins;
    }

    static AgeGatePopup BuildAgeGate(Transform parent)
    {
        GameObject popup = Child(parent, "PopupAgeGate", false);
        AgeGatePopup ageGate = popup.AddComponent<AgeGatePopup>();
        ageGate.animator = popup.AddComponent<Animator>();
        Label(popup.transform, "Body", "Are you a grown-up?", true);
        MakeButton(popup.transform, "OverAgeButton", "YES");
        MakeButton(popup.transform, "UnderAgeButton", "NO");
        return ageGate;
    }

    //-----------------------------------------------------------------------------------

    static GameObject Child(Transform parent, string name, bool active = true)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.SetActive(active);
        return child;
    }

    /// <summary>
    /// A text; a localised one translates its text as a key of the Game table.
    /// </summary>
    static Text Label(Transform parent, string name, string text, bool localised)
    {
        GameObject label = Child(parent, name);
        Text component = label.AddComponent<Text>();
        component.text = text;
        if (localised)
        {
            label.AddComponent<UILocTextLabel>();
        }
        return component;
    }

    /// <summary>
    /// A button with a localised label, or none when label is null.
    /// </summary>
    static GameObject MakeButton(Transform parent, string name, string label)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<Button>();
        button.AddComponent<Image>();
        if (label != null)
        {
            Label(button.transform, "Label", label, true);
        }
        return button;
    }
}
