/*
 * Builds the menus' half of the scene. RegisterPrefabs stores background, skybox and promo prefabs
 * under "UI/..." paths, and Build creates the "UI" root with its cameras, background and skybox
 * managers, video database, subtitles, title and settings screens, store and scene objects. After
 * those it adds the "Subscreens" marker, then the coin display, debug menu, 360 video, popups and
 * fade. Several pieces are cross-linked after creation: title and settings refer to each other,
 * settings receives the age gate once it exists, and the subtitle text lives under the video node.
 * BuildDebugMenu searches the existing scene roots for the round's runner, so the round must
 * already be built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneNodes;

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
        // Prefabs are built as parentless GameObjects and stored by path rather than placed under
        // the UI root.
        GameObject costumeSelectBackground = new GameObject("CostumeSelectBackground");
        // The carousel child is created and assigned in one step, so the background prefab is
        // registered with it already filled in.
        costumeSelectBackground.AddComponent<CostumeSelectBackground>().carousel = Node("Carousel", costumeSelectBackground.transform);
        Resources.Register("UI/CostumeSelectBackground", costumeSelectBackground);

        GameObject eorBackground = new GameObject("EORBackground");
        eorBackground.AddComponent<EORBackground>();
        Resources.Register("UI/EORBackground", eorBackground);

        GameObject djBackground = new GameObject("DJModeBackground");
        djBackground.AddComponent<DJModeBackground>();
        Resources.Register("UI/DJModeBackground", djBackground);

        // These three are registered as bare objects with no components.
        Resources.Register("UI/CutsceneBackground", new GameObject("CutsceneBackground"));
        Resources.Register("UI/BuilderSkybox", new GameObject("BuilderSkybox"));
        Resources.Register("UI/ToyViewerSkybox", new GameObject("ToyViewerSkybox"));

        GameObject promo = new GameObject("LegoPromo");
        promo.AddComponent<LegoMovieGamePromo>();
        // The header and both buttons are marked localised, so their texts are used as keys rather
        // than shown as written.
        Label("Header", promo.transform, "MORE GAMES", true);
        ButtonNode("PromoButton", promo.transform, "GET IT NOW", true);
        ButtonNode("BackButton", promo.transform, "BACK", true);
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
        GameObject rotatingCamera = Node("ModelViewerRotatingCamera", root.transform, false);
        // The rotating camera's node starts inactive; the other two cameras start active.
        ui.modelViewerRotatingCamera = rotatingCamera.AddComponent<Camera>();
        ui.modelViewerUICamera = Node("ModelViewerUICamera", root.transform).AddComponent<Camera>();
        ui.uiCamera3D = Node("UICamera3D", root.transform).AddComponent<Camera>();

        // Managers
        UI3DBackgrounds backgrounds = Node("UI3DBackgrounds", root.transform).AddComponent<UI3DBackgrounds>();
        // Each prefab name here matches the part after "UI/" of a path registered in
        // RegisterPrefabs; renaming one side alone breaks the pairing.
        backgrounds.costumeSelectBackgroundPrefabName = "CostumeSelectBackground";
        backgrounds.eorBackgroundPrefabName = "EORBackground";
        backgrounds.djBackgroundPrefabName = "DJModeBackground";
        backgrounds.cutsceneBackgroundPrefabName = "CutsceneBackground";

        UISkyboxSwitcher skyboxes = Node("UISkyboxSwitcher", root.transform).AddComponent<UISkyboxSwitcher>();
        skyboxes.builderSkyboxPrefabName = "BuilderSkybox";
        skyboxes.toyviewerSkyboxPrefabName = "ToyViewerSkybox";

        VideoDatabase videoDatabase = Node("VideoDatabase", root.transform).AddComponent<VideoDatabase>();
        // Only null selects the local database; any other value is taken as the list URL.
        if (videoListUrl != null)
        {
            videoDatabase.databaseURL = videoListUrl;
        }
        else
        {
            videoDatabase.loadLocalDatabase = true;
            videoDatabase.localDatabase = Resources.Load<TextAsset>("VideoDatabase");
        }

        Subtitles subtitles = Node("Subtitles", root.transform).AddComponent<Subtitles>();
        subtitles.subtitlesData = new List<SubtitlesData>();
        // A single entry ties the video ID "cave360" to the Subtitles text asset.
        subtitles.subtitlesData.Add(new SubtitlesData { videoID = "cave360", sourceFile = Resources.Load<TextAsset>("Subtitles") });

        // Screens
        TitleScreen title = BuildTitleScreen(root.transform);
        // The title gets the rotating camera, whose node was created inactive above.
        title.rotatingCamera = ui.modelViewerRotatingCamera;
        SettingsMenu settings = BuildSettings(root.transform);
        // Title and settings hold references to each other, so both must exist before either link
        // is set.
        settings.titleScreen = title;
        title.settingsMenu = settings;
        // The store built by MenuScreens is kept on the UI component; the scene objects built next
        // are not.
        ui.store = MenuScreens.BuildStore(root.transform);
        MenuScreens.BuildSceneObjects(root.transform);
        // This marker's place among the root's children is what counts: it must come after every
        // screen and before every overlay.
        ui.insertSubscreensAfter = Node("Subscreens", root.transform);

        // Overlays, in drawing order
        GameObject coins = Node("CoinDisplay", root.transform);
        // Created right after the marker, so the coin display is the first overlay.
        coins.AddComponent<CoinDisplay>().displayText = Label("Text", coins.transform, "", false);

        BuildDebugMenu(root.transform);

        // The video node starts inactive and holds the video button and the subtitle label, so
        // subtitles are hidden whenever it is off.
        GameObject video360 = Node("Video360", root.transform, false);
        videoDatabase.video360Button = video360.AddComponent<Video360Button>();
        subtitles.displayText = Label("Subtitle", video360.transform, "", false);
        ButtonNode("CloseButton", video360.transform, "BACK", true);

        // The generic and yes/no popups share the PopupGeneric component type; the need-coins
        // builder is reused for the internet popup with a different message.
        ui.popupGeneric = BuildPopupGeneric(root.transform, "PopupGeneric");
        ui.popupYesNo = BuildPopupYesNo(root.transform);
        ui.popupNeedCoins = BuildPopupNeedCoins(root.transform, "PopupNeedCoins", "Not enough coins");
        ui.popupInternet = BuildPopupNeedCoins(root.transform, "PopupInternet", "No internet connection");
        ui.popupAgeGate = BuildAgeGate(root.transform);
        // Settings was built before the age gate existed, so it receives the popup here.
        settings.popupAgeGate = ui.popupAgeGate;

        // Built last so it is drawn over everything else; it starts fully transparent with its
        // loading indicator switched off.
        GameObject fade = Node("FullScreenFadeOut", root.transform);
        FullScreenFadeOut fadeOut = fade.AddComponent<FullScreenFadeOut>();
        fadeOut.canvasGroup = fade.AddComponent<CanvasGroup>();
        fadeOut.canvasGroup.alpha = 0.0f;
        fadeOut.loadingIndicator = Node("Loading", fade.transform, false);
        Label("Text", fadeOut.loadingIndicator.transform, "LOADING", true);

        return root;
    }

    //-----------------------------------------------------------------------------------

    static TitleScreen BuildTitleScreen(Transform parent)
    {
        // legoPromoPrefabName matches the "UI/LegoPromo" path registered in RegisterPrefabs.
        GameObject screen = Node("TitleScreen", parent);
        screen.AddComponent<Animator>();
        TitleScreen title = screen.AddComponent<TitleScreen>();
        title.builderPrefabName = "Builder";
        title.characterBioPrefabName = "CharacterBio";
        title.costumeSelectPrefabName = "CostumeSelect";
        title.movieMenuPrefabName = "MovieMenu";
        title.legoPromoPrefabName = "LegoPromo";
        title.toyViewerPrefabName = "ToyViewer";

        ButtonNode("PlayButton", screen.transform, "PLAY", true);
        GameObject store = ButtonNode("StoreButton", screen.transform, "STORE", true);
        // Each notification badge starts inactive inside its button and carries an unlocalised "!"
        // label.
        title.pushNotificationIcon_Store = Node("PushNotification", store.transform, false);
        Label("Text", title.pushNotificationIcon_Store.transform, "!", false);
        GameObject builder = ButtonNode("BuilderButton", screen.transform, "BUILDER", true);
        title.pushNotificationIcon_Builder = Node("PushNotification", builder.transform, false);
        Label("Text", title.pushNotificationIcon_Builder.transform, "!", false);
        ButtonNode("VideosButton", screen.transform, "VIDEOS", true);
        ButtonNode("ToysButton", screen.transform, "TOYS", true);
        ButtonNode("SettingsButton", screen.transform, "SETTINGS", true);

        // Shown only to a player who answered the age gate as over age.
        title.legoMovieGameButton = ButtonNode("PromoButton", screen.transform, "MORE GAMES", true);
        // Starts hidden and carries an AgeGateButtonDisabler on the same object.
        title.legoMovieGameButton.SetActive(false);
        title.legoMovieGameButton.AddComponent<AgeGateButtonDisabler>();

        // The featured video starts inactive, with its Button and Animator on one object and the
        // header, body and thumbnail as children.
        GameObject featured = Node("FeaturedVideo", screen.transform, false);
        featured.AddComponent<Button>();
        title.featuredVideoButton = featured;
        title.featuredVideoAnimator = featured.AddComponent<Animator>();
        title.featuredVideoHeader = Label("Header", featured.transform, "", false);
        title.featuredVideoBody = Label("Body", featured.transform, "", false);
        title.featuredVideoThumbnail = Node("Thumbnail", featured.transform).AddComponent<Image>();
        return title;
    }

    //-----------------------------------------------------------------------------------

    static SettingsMenu BuildSettings(Transform parent)
    {
        // The settings screen starts inactive and carries a LocNotifier beside its SettingsMenu.
        GameObject screen = Node("SettingsMenu", parent, false);
        SettingsMenu settings = screen.AddComponent<SettingsMenu>();
        screen.AddComponent<LocNotifier>();
        Label("Header", screen.transform, "SETTINGS", true);

        // Each switch starts with its "On" child active and its "Off" child inactive; music and
        // SFX are built the same way.
        GameObject music = ButtonNode("MusicButton", screen.transform, "MUSIC", true);
        settings.musicOn = Node("On", music.transform);
        Label("Text", settings.musicOn.transform, "ON", false);
        settings.musicOff = Node("Off", music.transform, false);
        Label("Text", settings.musicOff.transform, "OFF", false);

        GameObject sfx = ButtonNode("SFXButton", screen.transform, "SFX", true);
        settings.sfxOn = Node("On", sfx.transform);
        Label("Text", settings.sfxOn.transform, "ON", false);
        settings.sfxOff = Node("Off", sfx.transform, false);
        Label("Text", settings.sfxOff.transform, "OFF", false);

        // A null caption makes ButtonNode add no label, so the label is made here and its Text
        // kept; it is not localised, so "English" shows exactly as written.
        GameObject language = ButtonNode("LanguageButton", screen.transform, null);
        settings.languageButtonText = Label("Label", language.transform, "English", false);

        // Only the billing button is kept by settings; the age and back buttons are not assigned.
        settings.billingButton = ButtonNode("BillingButton", screen.transform, "Billing", true);
        ButtonNode("AgeButton", screen.transform, "AGE", true);
        ButtonNode("BackButton", screen.transform, "BACK", true);
        return settings;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Game buttons skip to each boss during a round; frontend buttons change the save.
    /// </summary>
    static void BuildDebugMenu(Transform parent)
    {
        GameObject menu = Node("DebugMenu", parent);
        DebugMenu debug = menu.AddComponent<DebugMenu>();
        // The toggle button has no label and starts visible, while the content node beside it
        // starts inactive.
        ButtonNode("ToggleButton", menu.transform, null);
        debug.contentNode = Node("Content", menu.transform, false);

        debug.gameButtons = new List<Button>();
        // Adds one button per BossDatabase.Type value in enum order, named "SkipTo" plus the
        // value's name.
        foreach (BossDatabase.Type boss in System.Enum.GetValues(typeof(BossDatabase.Type)))
        {
            debug.gameButtons.Add(ButtonNode("SkipTo" + boss, debug.contentNode.transform, "Boss: " + boss, true).GetComponent<Button>());
        }
        debug.frontendButtons = new List<Button>();
        // The three frontend buttons are added in a fixed order: coins, reset, unlock.
        debug.frontendButtons.Add(ButtonNode("AddCoins", debug.contentNode.transform, "+1000 coins", true).GetComponent<Button>());
        debug.frontendButtons.Add(ButtonNode("ResetSave", debug.contentNode.transform, "Reset save", true).GetComponent<Button>());
        debug.frontendButtons.Add(ButtonNode("UnlockEverything", debug.contentNode.transform, "Unlock everything", true).GetComponent<Button>());

        // The round is built before the UI.
        foreach (GameObject sceneRoot in EngineHost.SceneRoots())
        {
            // Keeps the first runner found; later roots are still visited but skipped once one is
            // set. If no root has a runner, the field stays null.
            if (debug.endlessRunner == null)
            {
                // The true argument includes inactive objects, which matters because the runner's
                // object can be switched off.
                debug.endlessRunner = sceneRoot.GetComponentInChildren<GameEndlessRunner>(true);
            }
        }
    }

    //-----------------------------------------------------------------------------------

    static PopupGeneric BuildPopupGeneric(Transform parent, string name)
    {
        // Every popup starts inactive with its Animator on the same object; this one's header and
        // body start empty and unlocalised.
        GameObject popup = Node(name, parent, false);
        PopupGeneric generic = popup.AddComponent<PopupGeneric>();
        generic.animator = popup.AddComponent<Animator>();
        generic.header = Label("Header", popup.transform, "", false);
        generic.body = Label("Body", popup.transform, "", false);
        ButtonNode("OKButton", popup.transform, "OK", true);
        return generic;
    }

    static PopupGeneric BuildPopupYesNo(Transform parent)
    {
        GameObject popup = Node("PopupYesNo", parent, false);
        PopupGeneric yesNo = popup.AddComponent<PopupGeneric>();
        yesNo.animator = popup.AddComponent<Animator>();
        // Unlike the generic popup, the header and body here are localised fixed texts.
        yesNo.header = Label("Header", popup.transform, "QUIT", true);
        yesNo.body = Label("Body", popup.transform, "Do you want to quit?", true);
        ButtonNode("YesButton", popup.transform, "YES", true);
        ButtonNode("NoButton", popup.transform, "NO", true);
        return yesNo;
    }

    /// <summary>
    /// Shared by two popups; only the node name and the localised message differ.
    /// </summary>
    static PopupNeedCoins BuildPopupNeedCoins(Transform parent, string name, string message)
    {
        GameObject popup = Node(name, parent, false);
        PopupNeedCoins needCoins = popup.AddComponent<PopupNeedCoins>();
        needCoins.animator = popup.AddComponent<Animator>();
        Label("Body", popup.transform, message, true);
        ButtonNode("OKButton", popup.transform, "OK", true);
        return needCoins;
    }

    static AgeGatePopup BuildAgeGate(Transform parent)
    {
        GameObject popup = Node("PopupAgeGate", parent, false);
        AgeGatePopup ageGate = popup.AddComponent<AgeGatePopup>();
        ageGate.animator = popup.AddComponent<Animator>();
        // The body and both answer buttons are localised; the component keeps no reference to
        // either button.
        Label("Body", popup.transform, "Are you a grown-up?", true);
        ButtonNode("OverAgeButton", popup.transform, "YES", true);
        ButtonNode("UnderAgeButton", popup.transform, "NO", true);
        return ageGate;
    }

    //-----------------------------------------------------------------------------------
}
