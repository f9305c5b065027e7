/*
 * Builds the menu prefabs and registers them by path so that later builds can fetch them with
 * Resources.Load. RegisterPrefabs first registers one model per character, one per vehicle part,
 * and the toy models and sprites, then each "UI/" prefab. Each prefab that loads another's path is
 * registered after that path, because Register's argument is built before the call. BuildStore and
 * BuildSceneObjects make objects under a given parent instead of registered prefabs, and
 * BuildStore loads the three store row paths. The toys table feeds both the toy registrations and
 * the toy viewer's boxes, so both use the same names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneNodes;

/// <summary>
/// The menu subscreens the title screen opens (costume select, builder, character biography, movie
/// menu, toy viewer), the store, their carousel items and rows, and the models they show: the
/// characters, the vehicle parts and the toys.
/// </summary>
public static class MenuScreens
{
    /// <summary>
    /// Each list made by Stars has this many entries, named Star1 through Star5.
    /// </summary>
    const int StarCount = 5;

    // The area the orbit camera's drags start in: the whole screen.
    static readonly Rect FullScreen = new Rect(0f, 0f, 1080f, 1920f);

    /// <summary>
    /// One toy box of the toy viewer: a 3D model, or one or two images.
    /// </summary>
    class Toy
    {
        /// <summary>
        /// Becomes the box's display name and its SKU name, and names the box's node under "Boxes".
        /// </summary>
        public string name;
        public string universe;
        public string type;
        public string skuNumber;
        /// <summary>
        /// When set, an empty model is registered at "ToyViewerModels/&lt;modelName&gt;". It stays
        /// null for a toy shown only as images.
        /// </summary>
        public string modelName;
        /// <summary>
        /// Each non-null image becomes a sprite at "ToyViewer2D/&lt;image&gt;". A toy may set one
        /// image, both, or neither.
        /// </summary>
        public string imageA;
        public string imageB;
    }

    /// <summary>
    /// One entry per toy viewer box, in order. The three entries cover the three shapes a toy can
    /// take: a model only, one image, or two images.
    /// </summary>
    static readonly Toy[] toys =
    {
        new Toy { name = "Batmobile", universe = "Gotham City", type = "Vehicle", skuNumber = "10001", modelName = "Batmobile" },
        new Toy { name = "Batcycle", universe = "Gotham City", type = "Vehicle", skuNumber = "10002", imageA = "Batcycle" },
        new Toy { name = "Robin", universe = "Gotham City", type = "Minifigure", skuNumber = "10003", imageA = "Robin_Front", imageB = "Robin_Back" },
    };

    //-----------------------------------------------------------------------------------

    public static void RegisterPrefabs()
    {
        // Each character's model is registered at "Characters/<identifier>". CharacterBioPrefab
        // walks the same list, so its display nodes carry the same identifiers.
        foreach (CharacterData character in CharacterDatabase.GetCharacterData())
        {
            Resources.Register("Characters/" + character.identifier, CharacterModel(character.identifier));
        }
        // Each part model is registered under the part's uuid, which also names the model root and
        // its mesh material.
        foreach (VehiclePart part in VehiclePartDatabase.PartList())
        {
            Resources.Register("VehicleParts/" + part.uuid, VehiclePartModel(part));
        }
        foreach (Toy toy in toys)
        {
            // Only toys with a model name get a model. The model is just a root with the
            // "Loc_Model" child that the per-box camera profile in ToyViewerPrefab relies on.
            if (toy.modelName != null)
            {
                GameObject model = new GameObject(toy.modelName);
                Node("Loc_Model", model.transform);
                Resources.Register("ToyViewerModels/" + toy.modelName, model);
            }
            // Both image slots are handled the same way, and a null slot is skipped. A toy with
            // only imageA therefore gets one sprite and one registration.
            foreach (string image in new[] { toy.imageA, toy.imageB })
            {
                if (image != null)
                {
                    Sprite sprite = Sprite.Create(null, new Rect(), Vector2.zero);
                    // The sprite takes the image's name, so its name matches the tail of its
                    // registered path.
                    sprite.name = image;
                    Resources.Register("ToyViewer2D/" + image, sprite);
                }
            }
        }

        // Each prefab is built before Register runs. This order puts every prefab that another one
        // loads ahead of it: the carousel items before CostumeSelect and Builder, the row before
        // VideoMenu, CharacterBio and VideoMenu before MovieMenu, and the box before ToyViewer.
        // Moving a line up past what it loads would run that Resources.Load before the path is
        // registered.
        Register("CostumeSelectCarouselItem", CostumeSelectCarouselItemPrefab());
        Register("CostumeSelect", CostumeSelectPrefab());
        Register("BuilderCarouselItem", BuilderCarouselItemPrefab());
        Register("Builder", BuilderPrefab());
        Register("StoreItemUpgradeCharacter", StoreItemUpgradeCharacterPrefab());
        Register("StoreItemUpgradeVehicle", StoreItemUpgradeVehiclePrefab());
        Register("StoreItemLocked", StoreItemLockedPrefab());
        Register("CharacterBio", CharacterBioPrefab());
        Register("VideoMenuRow", VideoMenuRowPrefab());
        Register("VideoMenu", VideoMenuPrefab());
        Register("MovieMenu", MovieMenuPrefab());
        // The box prefab is a bare object. ToyViewerPrefab loads it once and hands the same object
        // to every box.
        Register("ToyViewerBox", new GameObject("ToyViewerBox"));
        Register("ToyViewer", ToyViewerPrefab());
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The store screen under parent, inactive until a screen launches it.
    /// </summary>
    public static StoreScreen BuildStore(Transform parent)
    {
        GameObject root = Node("Store", parent, false);
        StoreScreen store = root.AddComponent<StoreScreen>();
        // Tabs are added in the fixed order below, so index 0 is Upgrades and indices 1 to 4 are
        // Chassis, Hood, Weapon and Wheel.
        store.tabs = new List<StoreCategoryTab>();
        Transform tabs = Node("Tabs", root.transform).transform;
        foreach (string tabName in new[] { "Upgrades", "Chassis", "Hood", "Weapon", "Wheel" })
        {
            StoreCategoryTab tab = new StoreCategoryTab();
            // Each tab's node gets a Selected child and an Unselected child from SelectedLook.
            tab.tab = SelectedLook(tabName, tabs);
            // The character upgrades tab has no badge.
            if (store.tabs.Count > 0)
            {
                tab.pushNotification = Node("New", tab.tab.transform, false);
            }
            store.tabs.Add(tab);
        }
        // These three paths are registered by RegisterPrefabs, which therefore has to run before
        // BuildStore.
        store.characterUpgradePrefab = Resources.Load<GameObject>("UI/StoreItemUpgradeCharacter");
        store.vehiclePartUpgradePrefab = Resources.Load<GameObject>("UI/StoreItemUpgradeVehicle");
        store.lockedUpgradePrefab = Resources.Load<GameObject>("UI/StoreItemLocked");
        store.scrollAreaParent = Node("Items", root.transform);
        return store;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The scene's objects the menus use: the materials of the locked and damaged looks.
    /// </summary>
    public static void BuildSceneObjects(Transform parent)
    {
        // The component sits on its own node under parent. Its two new materials are told apart
        // only by their names.
        MaterialSwitchSourceData sourceData = Node("MaterialSwitchSourceData", parent).AddComponent<MaterialSwitchSourceData>();
        sourceData.lockedMaterial = new Material();
        sourceData.lockedMaterial.name = "Locked";
        sourceData.damageMaterial = new Material();
        sourceData.damageMaterial.name = "Damage";
    }

    //-----------------------------------------------------------------------------------
    // Models

    static GameObject CharacterModel(string identifier)
    {
        // The root, its mesh node and the mesh's single material all take the identifier as their
        // name.
        GameObject root = new GameObject(identifier);
        // The Character component gets the Animator on the same root and the "Mesh" child.
        Character character = root.AddComponent<Character>();
        character.animator = root.AddComponent<Animator>();
        character.meshNode = MeshNode("Mesh", root.transform, identifier);
        return root;
    }

    /// <summary>
    /// A part's model; a chassis carries the locators the other parts and the boost go on.
    /// </summary>
    static GameObject VehiclePartModel(VehiclePart part)
    {
        GameObject root = new GameObject(part.uuid);
        MeshNode("Mesh", root.transform, part.uuid);
        // Only a chassis gets an Animator and locators. Hoods, weapons and wheels are a root with
        // a mesh only.
        if (part.type == VehiclePart.Type.Chassis)
        {
            root.AddComponent<Animator>();
            // Seven locators named "LOCATOR_" plus the slot, four of them one per wheel.
            foreach (string locator in new[] { "Hood", "Weapon", "Wheel_FrontLeft", "Wheel_FrontRight", "Wheel_RearLeft", "Wheel_RearRight", "Boost" })
            {
                Node("LOCATOR_" + locator, root.transform);
            }
        }
        return root;
    }

    /// <summary>
    /// Adds a child node whose MeshRenderer holds exactly one new material, named materialName.
    /// </summary>
    static GameObject MeshNode(string name, Transform parent, string materialName)
    {
        GameObject mesh = Node(name, parent);
        Material material = new Material();
        material.name = materialName;
        mesh.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
        return mesh;
    }

    //-----------------------------------------------------------------------------------
    // Costume select

    static GameObject CostumeSelectCarouselItemPrefab()
    {
        GameObject root = new GameObject("CostumeSelectCarouselItem");
        CostumeSelectCarouselItem item = root.AddComponent<CostumeSelectCarouselItem>();
        // The MaterialSwitch shares the root with the item, while the model holder gets its own
        // Animator. The light effect node starts inactive.
        item.materialSwitch = root.AddComponent<MaterialSwitch>();
        item.modelHolder = Node("ModelHolder", root.transform);
        item.modelAnimator = item.modelHolder.AddComponent<Animator>();
        item.lightPFX = Node("LightPFX", root.transform, false);
        return root;
    }

    static GameObject CostumeSelectPrefab()
    {
        GameObject root = new GameObject("CostumeSelect");
        CostumeSelect screen = root.AddComponent<CostumeSelect>();
        // Only the name is stored here. Builder is registered after CostumeSelect in
        // RegisterPrefabs, so it does not exist yet when this prefab is built.
        screen.builderPrefabName = "Builder";
        // A 200 pixel swipe scrolls one item.
        screen.scrollSpeed = screen.carouselItemSpacing / 200.0f;
        screen.carouselItemPrefab = Resources.Load<GameObject>("UI/CostumeSelectCarouselItem");

        screen.playButton = Node("PlayButton", root.transform);
        screen.playButton.AddComponent<Button>();
        Label("Label", screen.playButton.transform, "PLAY", true);
        // The buy node starts inactive and carries both an Animator and a Button. Its cost label
        // is a child of it.
        screen.buyNode = Node("BuyNode", root.transform, false);
        screen.buyNode.AddComponent<Animator>();
        screen.buyNode.AddComponent<Button>();
        screen.buyButtonCostDisplay = Label("Cost", screen.buyNode.transform, null);
        screen.displayName = Label("Name", root.transform, null);
        screen.rarity = Label("Rarity", root.transform, null);
        // Five stars, each with an On child and an Off child.
        screen.stars = Stars(root.transform);
        return root;
    }

    //-----------------------------------------------------------------------------------
    // Builder

    static GameObject BuilderCarouselItemPrefab()
    {
        GameObject root = new GameObject("BuilderCarouselItem");
        // The Button sits on the root beside the item. The three state nodes each hold their own
        // Icon Image.
        root.AddComponent<Button>();
        BuilderCarouselItem item = root.AddComponent<BuilderCarouselItem>();
        // nodeActive is the "Equipped" node and nodeInactive the "Unlocked" one. All three state
        // nodes start active, and only "New" starts inactive.
        item.nodeActive = Node("Equipped", root.transform);
        item.iconActive = Node("Icon", item.nodeActive.transform).AddComponent<Image>();
        item.nodeInactive = Node("Unlocked", root.transform);
        item.iconInactive = Node("Icon", item.nodeInactive.transform).AddComponent<Image>();
        item.nodeLocked = Node("Locked", root.transform);
        item.iconLocked = Node("Icon", item.nodeLocked.transform).AddComponent<Image>();
        item.pushNotification = Node("New", root.transform, false);
        return root;
    }

    static GameObject BuilderPrefab()
    {
        GameObject root = new GameObject("Builder");
        Builder builder = root.AddComponent<Builder>();

        builder.startGameButton = Node("StartGameButton", root.transform);
        builder.startGameButton.AddComponent<Button>();
        Label("Label", builder.startGameButton.transform, "GO", true);

        builder.carouselContentNode = Node("Parts", root.transform);
        // BuilderCarouselItem is registered just before Builder, so this load finds it.
        builder.carouselItemPrefab = Resources.Load<GameObject>("UI/BuilderCarouselItem");
        // All four camera profiles at the end of this method focus on this holder.
        builder.vehiclePreviewHolder = Node("VehiclePreview", root.transform);

        Transform categories = Node("Categories", root.transform).transform;
        // The four category buttons are made in this order under "Categories".
        builder.categoryChassis = CategoryButton("Chassis", categories);
        builder.categoryHood = CategoryButton("Hood", categories);
        builder.categoryWeapon = CategoryButton("Weapon", categories);
        builder.categoryWheel = CategoryButton("Wheel", categories);

        Transform partInfo = Node("PartInfo", root.transform).transform;
        builder.partName = Label("Name", partInfo, null);
        builder.partRarity = Label("Rarity", partInfo, null);
        builder.stars = Stars(partInfo);

        builder.headstartButton = Node("HeadstartButton", root.transform);
        builder.headstartButton.AddComponent<Button>();
        Label("Label", builder.headstartButton.transform, "HEADSTART", true);
        // Active and Inactive both start active, and only Inactive holds the cost label.
        builder.headstartButtonActive = Node("Active", builder.headstartButton.transform);
        builder.headstartButtonInactive = Node("Inactive", builder.headstartButton.transform);
        builder.headstartButtonCost = Label("Cost", builder.headstartButtonInactive.transform, null);

        Transform stats = Node("Stats", root.transform).transform;
        // Each stat bar is the "Bar" child of a node named after the stat.
        builder.statHealth = StatBar("Health", stats);
        builder.statSpeed = StatBar("Speed", stats);
        builder.statSwag = StatBar("Swag", stats);
        builder.statDamage = StatBar("Damage", stats);

        ModelViewerInputHandler cameraInput = CameraInput(root.transform);
        // The four profiles differ only in type and initialPhi, and all share the preview holder
        // as focus.
        cameraInput.cameraProfiles = new List<ModelViewerInputHandler.CameraProfile>
        {
            CameraProfile(ModelViewerInputHandler.CameraProfile.Type.VehicleChassis, builder.vehiclePreviewHolder, 270.0f),
            CameraProfile(ModelViewerInputHandler.CameraProfile.Type.VehicleHood, builder.vehiclePreviewHolder, 240.0f),
            CameraProfile(ModelViewerInputHandler.CameraProfile.Type.VehicleWeapon, builder.vehiclePreviewHolder, 300.0f),
            CameraProfile(ModelViewerInputHandler.CameraProfile.Type.VehicleWheels, builder.vehiclePreviewHolder, 200.0f),
        };
        return root;
    }

    static BuilderCategoryButton CategoryButton(string name, Transform parent)
    {
        // BuilderCategoryButton is created with new and filled in, not added as a component. Its
        // node carries the Button, a "Look" child with Selected and Unselected children, and an
        // inactive "New" badge.
        BuilderCategoryButton category = new BuilderCategoryButton();
        category.button = Node(name, parent);
        category.button.AddComponent<Button>();
        SelectedLook("Look", category.button.transform);
        category.pushNotification = Node("New", category.button.transform, false);
        return category;
    }

    static BuilderStatBar StatBar(string name, Transform parent)
    {
        BuilderStatBar statBar = new BuilderStatBar();
        // The outer node takes the stat's name, and only the inner Bar's transform is kept.
        statBar.bar = Node("Bar", Node(name, parent).transform).transform;
        return statBar;
    }

    //-----------------------------------------------------------------------------------
    // Store rows

    static GameObject StoreItemUpgradeCharacterPrefab()
    {
        GameObject root = new GameObject("StoreItemUpgradeCharacter");
        // The character and vehicle rows share a layout: a name, a Purchase button with its cost,
        // an inactive MaxLevel node, two boost texts, the level stars and an inactive "New" node.
        // The character row has three inactive power-up icon nodes where the vehicle row has one
        // Image icon.
        StoreItemUpgradeCharacter item = root.AddComponent<StoreItemUpgradeCharacter>();
        item.animator = root.AddComponent<Animator>();
        item.itemName = Label("Name", root.transform, null);
        item.batarangIcon = Node("BatarangIcon", root.transform, false);
        item.shieldIcon = Node("ShieldIcon", root.transform, false);
        item.magnetIcon = Node("MagnetIcon", root.transform, false);
        item.purchase = Node("Purchase", root.transform);
        item.purchase.AddComponent<Button>();
        item.purchaseCost = Label("Cost", item.purchase.transform, null);
        item.maxLevel = Node("MaxLevel", root.transform, false);
        item.boostDescriptionA = Label("BoostA", root.transform, null);
        item.boostDescriptionB = Label("BoostB", root.transform, null);
        item.upgradeLevels = UpgradeLevels(root.transform);
        item.pushNotification = Node("New", root.transform, false);
        return root;
    }

    static GameObject StoreItemUpgradeVehiclePrefab()
    {
        GameObject root = new GameObject("StoreItemUpgradeVehicle");
        StoreItemUpgradeVehicle item = root.AddComponent<StoreItemUpgradeVehicle>();
        item.animator = root.AddComponent<Animator>();
        item.itemName = Label("Name", root.transform, null);
        item.icon = Node("Icon", root.transform).AddComponent<Image>();
        item.purchase = Node("Purchase", root.transform);
        item.purchase.AddComponent<Button>();
        item.purchaseCost = Label("Cost", item.purchase.transform, null);
        item.maxLevel = Node("MaxLevel", root.transform, false);
        item.boostDescriptionA = Label("BoostA", root.transform, null);
        item.boostDescriptionB = Label("BoostB", root.transform, null);
        item.upgradeLevels = UpgradeLevels(root.transform);
        item.pushNotification = Node("New", root.transform, false);
        return root;
    }

    static GameObject StoreItemLockedPrefab()
    {
        GameObject root = new GameObject("StoreItemLocked");
        // A locked row has only a requirement label and an icon.
        StoreItemLocked item = root.AddComponent<StoreItemLocked>();
        item.unlockRequirement = Label("Requirement", root.transform, null);
        item.icon = Node("Icon", root.transform).AddComponent<Image>();
        return root;
    }

    /// <summary>
    /// One star per upgrade level; the stores show the lit ones.
    /// </summary>
    static List<GameObject> UpgradeLevels(Transform parent)
    {
        // Makes one inactive node per level, named Level1 to LevelN. With a MaxUpgradeLevel of 3
        // the list holds Level1, Level2 and Level3, and with 0 or less it is empty.
        Transform levels = Node("Levels", parent).transform;
        List<GameObject> stars = new List<GameObject>();
        for (int i = 0; i < PlayerSaveData.MaxUpgradeLevel; ++i)
        {
            stars.Add(Node("Level" + (i + 1), levels, false));
        }
        return stars;
    }

    //-----------------------------------------------------------------------------------
    // Movie menu

    static GameObject CharacterBioPrefab()
    {
        GameObject root = new GameObject("CharacterBio");
        CharacterBiographyScreen screen = root.AddComponent<CharacterBiographyScreen>();
        screen.characterName = Label("Name", root.transform, null);
        screen.characterBiography = Label("Biography", root.transform, null);
        screen.characterRatingDesc = Label("RatingDesc", root.transform, null);
        screen.characterRatingValue = Label("RatingValue", root.transform, null);
        screen.characterFact = Label("Fact", root.transform, null);
        screen.scrollbar = Node("Scrollbar", root.transform).AddComponent<Scrollbar>();

        // One display entry per character in database order, each with an inactive node named
        // after the identifier under "Characters".
        Transform characters = Node("Characters", root.transform).transform;
        screen.displayData = new List<CharacterBiographyScreen.DisplayData>();
        foreach (CharacterData character in CharacterDatabase.GetCharacterData())
        {
            CharacterBiographyScreen.DisplayData data = new CharacterBiographyScreen.DisplayData();
            data.identifier = character.identifier;
            data.displayNode = Node(character.identifier, characters, false);
            screen.displayData.Add(data);
        }
        return root;
    }

    static GameObject VideoMenuRowPrefab()
    {
        // The root is named VideoRow while its path ends in VideoMenuRow. VideoMenuPrefab finds it
        // by the path.
        GameObject root = new GameObject("VideoRow");
        root.AddComponent<Button>();
        // The header label is not stored in any field.
        Label("Header", root.transform, null);
        return root;
    }

    static GameObject VideoMenuPrefab()
    {
        GameObject root = new GameObject("VideoMenu");
        VideoMenu menu = root.AddComponent<VideoMenu>();
        menu.rowPrefab = Resources.Load<GameObject>("UI/VideoMenuRow");
        menu.rowContainer = Node("Rows", root.transform);
        return root;
    }

    static GameObject MovieMenuPrefab()
    {
        GameObject root = new GameObject("MovieMenu");
        MovieMenu menu = root.AddComponent<MovieMenu>();
        // Both are loaded rather than built here. CharacterBio and VideoMenu are registered before
        // MovieMenu in RegisterPrefabs.
        menu.biographyPrefab = Resources.Load<GameObject>("UI/CharacterBio");
        menu.videoMenuPrefab = Resources.Load<GameObject>("UI/VideoMenu");

        menu.ticketsButtonAvailable = Node("TicketsButton", root.transform);
        menu.ticketsButtonAvailable.AddComponent<Button>();
        GameObject ticketsLabel = Node("Label", menu.ticketsButtonAvailable.transform);
        ticketsLabel.AddComponent<Text>();
        // The switcher shares the label's node with its Text. Its region override list is left
        // empty, so only the default dates are filled in.
        TicketsButtonTextSwitcher switcher = ticketsLabel.AddComponent<TicketsButtonTextSwitcher>();
        switcher.defaultDates = new TicketDates { month0 = 5, day0 = 19, month1 = 6, day1 = 13 };
        switcher.overrideDates = new List<TicketDatesRegionOverride>();
        // The hidden variant starts inactive, while the available button starts active.
        menu.ticketsButtonHidden = Node("TicketsButtonHidden", root.transform, false);

        GameObject videoButton = Node("VideoButton", root.transform);
        // The CanvasGroup and the Button sit on the same video button node.
        menu.videoButtonCanvasGroup = videoButton.AddComponent<CanvasGroup>();
        menu.videoButtonButton = videoButton.AddComponent<Button>();

        // All three popups start inactive.
        menu.popupMinifig = Popup("MinifigPopup", root.transform);
        menu.popupTickets = Popup("TicketsPopup", root.transform);
        menu.popupMovies = Popup("MoviesPopup", root.transform);

        // Each link node carries its own WebViewOpener with a fixed url.
        menu.minifigWebViewOpener = Node("MinifigLink", root.transform).AddComponent<WebViewOpener>();
        menu.minifigWebViewOpener.url = "https://minifigures.example/";
        menu.ticketsWebViewOpener = Node("TicketsLink", root.transform).AddComponent<WebViewOpener>();
        menu.ticketsWebViewOpener.url = "https://tickets.example/";
        return root;
    }

    /// <summary>
    /// An inactive popup with its OK and Cancel buttons.
    /// </summary>
    static GameObject Popup(string name, Transform parent)
    {
        GameObject popup = Node(name, parent, false);
        // The OK and Cancel nodes get only labels and no Button component here.
        Label("Label", Node("OK", popup.transform).transform, "OK", true);
        Label("Label", Node("Cancel", popup.transform).transform, "CANCEL", true);
        return popup;
    }

    //-----------------------------------------------------------------------------------
    // Toy viewer

    static GameObject ToyViewerPrefab()
    {
        GameObject root = new GameObject("ToyViewer");
        ToyViewer viewer = root.AddComponent<ToyViewer>();

        // BoxHolder is a child of the box Animator's node, and ModelHolder a child of the item
        // Animator's node. By Unity's transform hierarchy, each holder moves with its animator's
        // node.
        viewer.boxAnimator = Node("Box", root.transform).AddComponent<Animator>();
        viewer.boxHolder = Node("BoxHolder", viewer.boxAnimator.transform);
        viewer.itemAnimator = Node("Item", root.transform).AddComponent<Animator>();
        // The responder is given a reference back to the viewer it belongs to.
        viewer.itemAnimator.gameObject.AddComponent<ToyViewerAnimationResponder>().viewer = viewer;
        viewer.modelHolder = Node("ModelHolder", viewer.itemAnimator.transform);

        viewer.rotatingCameraInput = CameraInput(root.transform);
        // The viewer's own input gets a single profile for the box, focused on BoxHolder.
        viewer.rotatingCameraInput.cameraProfiles = new List<ModelViewerInputHandler.CameraProfile>
        {
            CameraProfile(ModelViewerInputHandler.CameraProfile.Type.ToyViewerBox, viewer.boxHolder, 270.0f),
        };

        // The single-image view, the double-image view and the toggle button all start inactive.
        viewer.model2DSingleImageParentNode = Node("Model2DSingle", root.transform, false);
        viewer.model2DSingleImageSpriteHolder = Node("Image", viewer.model2DSingleImageParentNode.transform).AddComponent<Image>();
        viewer.model2DDoubleImageParentNode = Node("Model2DDouble", root.transform, false);
        viewer.model2DDoubleImageSpriteHolderA = Node("ImageA", viewer.model2DDoubleImageParentNode.transform).AddComponent<Image>();
        viewer.model2DDoubleImageSpriteHolderB = Node("ImageB", viewer.model2DDoubleImageParentNode.transform).AddComponent<Image>();
        viewer.model2DToggleButton = Node("Model2DToggle", root.transform, false);
        viewer.model2DToggleButton.AddComponent<Button>();

        Transform info = Node("Info", root.transform).transform;
        viewer.boxName = Label("BoxName", info, null);
        viewer.boxUniverse = Label("BoxUniverse", info, null);
        viewer.boxType = Label("BoxType", info, null);
        // ModelInfo's Animator node is the parent of the model labels and the more-info image.
        viewer.modelInfoAnimator = Node("ModelInfo", root.transform).AddComponent<Animator>();
        Transform modelInfo = viewer.modelInfoAnimator.transform;
        viewer.modelName = Label("ModelName", modelInfo, null);
        viewer.modelSkuName = Label("SkuName", modelInfo, null);
        viewer.modelSkuNumber = Label("SkuNumber", modelInfo, null);
        viewer.modelSkuNumber2 = Label("SkuNumber2", modelInfo, null);
        viewer.moreInfoHeader = Label("MoreInfoHeader", modelInfo, null);
        viewer.moreInfoSprite = Node("MoreInfoImage", modelInfo).AddComponent<Image>();

        viewer.videoButton = Node("VideoButton", root.transform, false);
        viewer.videoButtonHeader = Label("Header", viewer.videoButton.transform, null);
        viewer.videoButtonBody = Label("Body", viewer.videoButton.transform, null);
        viewer.videoButtonImage = Node("Thumbnail", viewer.videoButton.transform).AddComponent<Image>();

        viewer.androidAnimator0 = Node("AndroidBack0", root.transform).AddComponent<Animator>();
        viewer.androidAnimator1 = Node("AndroidBack1", root.transform).AddComponent<Animator>();
        viewer.loadingText = Node("Loading", root.transform, false);
        // The age popup starts inactive and holds labelled Continue and Close nodes.
        viewer.agePopUp = Node("AgePopup", root.transform, false);
        Label("Label", Node("Continue", viewer.agePopUp.transform).transform, "OK", true);
        Label("Label", Node("Close", viewer.agePopUp.transform).transform, "BACK", true);

        Transform boxes = Node("Boxes", root.transform).transform;
        // Loaded once and shared by every box.
        GameObject boxPrefab = Resources.Load<GameObject>("UI/ToyViewerBox");
        // One box per toys entry in table order, each named after the toy under "Boxes".
        foreach (Toy toy in toys)
        {
            GameObject box = Node(toy.name, boxes);
            box.AddComponent<Button>();
            ToyViewerCarouselItem item = box.AddComponent<ToyViewerCarouselItem>();
            item.displayName = toy.name;
            item.displayUniverse = toy.universe;
            item.displayType = toy.type;
            // The SKU name reuses the toy's display name.
            item.skuName = toy.name;
            item.skuNumber = toy.skuNumber;
            item.boxPrefab = boxPrefab;
            // Missing toy fields are passed on as null. A toy without a model gives a null
            // toyPrefabName, and one without a second image gives a null toySpriteNameB.
            item.toyPrefabName = toy.modelName;
            item.toySpriteNameA = toy.imageA;
            item.toySpriteNameB = toy.imageB;
            // The Selected and Unselected nodes both start active.
            item.activeNode = Node("Selected", box.transform);
            item.inactiveNode = Node("Unselected", box.transform);
            // The focus node is the model's "Loc_Model", found once the model is made.
            item.cameraProfile = CameraProfile(ModelViewerInputHandler.CameraProfile.Type.ToyViewerModel, null, 270.0f);
        }
        return root;
    }

    //-----------------------------------------------------------------------------------
    // Orbit camera

    static ModelViewerInputHandler CameraInput(Transform parent)
    {
        // Each call makes a new CameraInput node with its own touch region. The builder and the
        // toy viewer each get one.
        ModelViewerInputHandler cameraInput = Node("CameraInput", parent).AddComponent<ModelViewerInputHandler>();
        // A 200 pixel drag turns the camera 50 degrees.
        cameraInput.phiSpeed = 0.25f;
        cameraInput.thetaSpeed = 0.25f;
        // The region is made with a RectTransform so that its screenRect can be set. SetParent
        // with false keeps its local values instead of its world position.
        GameObject touchRegion = new GameObject("TouchRegion", typeof(RectTransform));
        touchRegion.transform.SetParent(cameraInput.transform, false);
        ((RectTransform)touchRegion.transform).screenRect = FullScreen;
        cameraInput.touchRegion = touchRegion;
        return cameraInput;
    }

    /// <summary>
    /// focusNode may be null, as it is for the toy model profiles.
    /// </summary>
    static ModelViewerInputHandler.CameraProfile CameraProfile(ModelViewerInputHandler.CameraProfile.Type type, GameObject focusNode, float initialPhi)
    {
        ModelViewerInputHandler.CameraProfile profile = new ModelViewerInputHandler.CameraProfile();
        profile.type = type;
        profile.focusNode = focusNode;
        profile.initialPhi = initialPhi;
        return profile;
    }

    //-----------------------------------------------------------------------------------
    // Plain pieces

    static void Register(string name, GameObject prefab)
    {
        // Every UI prefab path is "UI/" plus the name, matching the UI loads elsewhere in this
        // file.
        Resources.Register("UI/" + name, prefab);
    }

    /// <summary>
    /// A node whose child 0 is its selected look and child 1 its unselected look.
    /// </summary>
    static GameObject SelectedLook(string name, Transform parent)
    {
        GameObject node = Node(name, parent);
        // Selected is made first and Unselected second, which gives the child order the summary
        // describes.
        Node("Selected", node.transform);
        Node("Unselected", node.transform);
        return node;
    }

    /// <summary>
    /// Rating stars, each showing its child 0 when lit and its child 1 when not.
    /// </summary>
    static List<GameObject> Stars(Transform parent)
    {
        Transform stars = Node("Stars", parent).transform;
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < StarCount; ++i)
        {
            GameObject star = Node("Star" + (i + 1), stars);
            // On is made before Off, so On is child 0 of each star.
            Node("On", star.transform);
            Node("Off", star.transform);
            list.Add(star);
        }
        return list;
    }
}
