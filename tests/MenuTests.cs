/*
 * Exercises the costume select, vehicle builder, store and coin display by sending typed commands
 * to a Game harness and checking component fields, PlayerPrefs keys and the text the host shows.
 * Commands of the form "call Type.Method" invoke a screen's method, and a "#n" suffix picks the
 * n-th active instance. Small helpers add coins through the debug key, read the saved balance,
 * test whether a component type is active and read a model's material name. Each test builds its
 * own Game with a fresh temporary save file and disposes it through using, so no state is shared
 * between tests. The first group follows whole menu flows; the second pins the rules those flows
 * rest on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The costume select, the vehicle builder, the store and the coin display.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// The debug key I adds 1000 coins.
    /// </summary>
    static void AddCoins(Game game, int thousands)
    {
        // One key press per thousand, so AddCoins(game, 16) sends sixteen "key I" commands.
        for (int i = 0; i < thousands; ++i)
        {
            game.Do("key I");
        }
    }

    static string Coins(Game game)
    {
        // Shown prefixes each line with its path, so tests compare against lines such as
        // "UI/CoinDisplay/Text: 2000".
        return game.Shown("CoinDisplay");
    }

    static int Balance()
    {
        // Reads the saved balance itself rather than the display, so tests can check the display
        // against it.
        return PlayerSaveData.GetCurrency(PlayerSaveData.CurrencyType.Coins);
    }

    static bool Shows<T>() where T : Component
    {
        // A screen counts as open while any active component of type T exists; tests use this to
        // see screens open and close.
        return Host.ActiveComponents().OfType<T>().Any();
    }

    static string Material(GameObject model)
    {
        // Passing true includes inactive children; tests read the name to tell the "Locked"
        // material from a character's own.
        return model.GetComponentInChildren<MeshRenderer>(true).sharedMaterial.name;
    }

    //-----------------------------------------------------------------------------------
    // The jobs

    [Fact]
    public void CostumeSelectScrollsToACharacterAndBuysIt()
    {
        using var game = new Game();
        // Three presses give 3000 coins, which covers Robin's cost of 2500 and leaves 500.
        AddCoins(game, 3);
        game.Do("call TitleScreen.LaunchCostumeSelect");
        Transform carousel = game.Active<CostumeSelectBackground>().carousel.transform;
        // The carousel holds the five characters twice, ten children in all, starting with Batman.
        Assert.Equal("batman robin batgirl nightwing alfred batman robin batgirl nightwing alfred",
                     string.Join(" ", carousel.Cast<Transform>().Select(item => item.name)));
        Assert.Contains("Name: Batman", game.Shown("CostumeSelect(Clone)"));

        // The wait lets the carousel settle on the next character before the screen is read.
        game.Do("swipe right", "wait 1");
        string shown = game.Shown("CostumeSelect(Clone)");
        Assert.Contains("Name: Robin", shown);
        Assert.Contains("Rarity: COMMON", shown);
        Assert.Contains("BuyNode/Cost: 2500", shown);
        Assert.DoesNotContain("PlayButton", shown);
        CostumeSelect screen = game.Active<CostumeSelect>();
        // For this common character the first three of five stars have their fill child active.
        Assert.Equal(new[] { true, true, true, false, false }, screen.stars.Select(star => star.transform.GetChild(0).gameObject.activeSelf));
        CostumeSelectCarouselItem robin = carousel.Find("robin").GetComponent<CostumeSelectCarouselItem>();
        Assert.Equal("Locked", Material(robin.modelHolder));

        // Clears earlier output so the next Printed holds only what the purchase prints.
        game.Printed();
        game.Do("call CostumeSelect.PurchaseCostume");
        Assert.Equal(1, PlayerPrefs.GetInt("save_character_unlocked_robin"));
        Assert.Equal("robin", PlayerPrefs.GetString("save_current_character"));
        Assert.Equal(1, PlayerPrefs.GetInt("save_total_purchases"));
        Assert.Equal("robin", Material(robin.modelHolder));
        Assert.True(robin.lightPFX.activeSelf);
        Assert.Contains("Unlock", screen.buyNode.GetComponent<Animator>().triggers);
        Assert.Contains("audio: Play UI_Purchase", game.Printed());
        Assert.Contains("PlayButton", game.Shown("CostumeSelect(Clone)"));

        // Exit closes the costume select and returns to the title screen.
        game.Do("call CostumeSelect.Exit");
        Assert.False(Shows<CostumeSelect>());
        Assert.Contains("TitleScreen/PlayButton/Label: PLAY", game.Shown());
    }

    [Fact]
    public void BuilderEquipsAPartAndRebuildsTheVehicle()
    {
        using var game = new Game();
        game.Do("key Y", "call TitleScreen.LaunchBuilder");
        Builder builder = game.Active<Builder>();
        Assert.False(builder.startGameButton.activeSelf);
        Assert.False(builder.headstartButton.activeSelf);
        // Opened from the title, the builder hides the start and headstart buttons; the chassis
        // category's first grandchild is active.
        Assert.True(builder.categoryChassis.button.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(builder.categoryChassis.pushNotification.activeSelf);
        Assert.False(builder.categoryHood.pushNotification.activeSelf);
        BuilderCarouselItem[] items = builder.carouselContentNode.GetComponentsInChildren<BuilderCarouselItem>();
        // Each item's state is the name of its first active child: one equipped, one unlocked, two
        // locked.
        Assert.Equal(new[] { "Equipped", "Unlocked", "Locked", "Locked" },
                     items.Select(item => item.transform.Cast<Transform>().First(node => node.gameObject.activeSelf).name));
        Assert.True(items[1].pushNotification.activeSelf);
        // The speed bar's x scale is stats over twelve, 3/12 = 0.25, compared to three decimals.
        Assert.Equal(3f / 12f, builder.statSpeed.bar.localScale.x, 3);

        // "#2" is the second carousel item, the unlocked Cat Bike chassis.
        game.Do("call BuilderCarouselItem#2.EquipButtonPressed");
        Assert.Equal("chassis_catwomanbike", PlayerPrefs.GetString("save_equipped_Chassis"));
        Assert.Equal("chassis_catwomanbike", builder.vehiclePreviewHolder.transform.GetChild(0).name);
        Assert.Equal("Build_Chassis", builder.vehiclePreviewHolder.GetComponentInChildren<Animator>().currentState);
        Assert.True(items[1].nodeActive.activeSelf);
        Assert.True(items[0].nodeInactive.activeSelf);
        // Equipping it raises speed to 4/12, about 0.333, and clears both push badges.
        Assert.Equal(4f / 12f, builder.statSpeed.bar.localScale.x, 3);
        string shown = game.Shown("PartInfo");
        Assert.Contains("Name: Cat Bike Chassis", shown);
        Assert.Contains("Rarity: RARE", shown);
        Assert.Equal(3, builder.stars.Count(star => star.transform.GetChild(0).gameObject.activeSelf));
        Assert.False(builder.categoryChassis.pushNotification.activeSelf);
        Assert.False(items[1].pushNotification.activeSelf);

        game.Do("call Builder.ChangeCategoryToWeapons");
        Assert.Contains("Name: Twin Blasters", game.Shown("PartInfo"));
        // Switching category rebuilds the carousel with four weapon items, the Batmobile's first.
        Assert.Equal(4, builder.carouselContentNode.transform.childCount);
        Assert.Equal("weapon_batmobile", builder.carouselContentNode.transform.GetChild(0).name);

        game.Do("call Builder.OnBackPressed");
        Assert.False(Shows<Builder>());
        Assert.Contains("TitleScreen/BuilderButton/Label: BUILDER", game.Shown());
    }

    [Fact]
    public void StoreListsUpgradesAndPartsAndBuysAnUpgrade()
    {
        using var game = new Game();
        // With no coins the upgrade opens the need-coins popup and the level stays 0.
        game.Do("call TitleScreen.LaunchStore", "call StoreItemUpgradeCharacter.UpgradeButtonPressed");
        Assert.Contains("PopupNeedCoins", game.Shown());
        Assert.Equal(0, PlayerPrefs.GetInt("save_character_upgrade_Batarangs"));
        // 1000 coins cover the first upgrade cost of 500.
        AddCoins(game, 1);
        string shown = game.Shown("Store");
        Assert.Equal(3, game.Active<StoreScreen>().scrollAreaParent.transform.childCount);
        Assert.Contains("StoreItemUpgradeCharacter(Clone)/Name: BATARANGS", shown);
        Assert.Contains("BoostA: 3 Batarangs.", shown);
        Assert.Contains("BoostA: Duration: 10 seconds.", shown);
        Assert.Contains("BoostA: Duration: 4 seconds.", shown);
        Assert.Contains("Purchase/Cost: 500", shown);

        // Level 1 raises the boost from 3 to 4 Batarangs and the next cost from 500 to 1000.
        game.Do("call StoreItemUpgradeCharacter.UpgradeButtonPressed");
        StoreItemUpgradeCharacter batarangs = game.Active<StoreItemUpgradeCharacter>();
        Assert.Equal(1, PlayerPrefs.GetInt("save_character_upgrade_Batarangs"));
        Assert.Equal(1, PlayerPrefs.GetInt("save_total_upgrades"));
        Assert.Equal("4 Batarangs.", batarangs.boostDescriptionA.text);
        Assert.Equal("1000", batarangs.purchaseCost.text);
        Assert.Equal(1, batarangs.upgradeLevels.Count(level => level.activeSelf));

        // Category 2 lists hoods, one row, whose upgrade costs 250.
        game.Do("call StoreScreen.OnCategoryChanged 2");
        Assert.Equal("Batmobile Hood\nJump over 1 obstacles.", StoreRows(game));
        Assert.Contains("StoreItemUpgradeVehicle(Clone)/Purchase/Cost: 250", game.Shown("Store"));
        game.Do("call StoreScreen.OnCategoryChanged 4");
        // In category 4 the row shows the text "????????" after the part name.
        Assert.Equal("Batmobile Wheels\n????????", StoreRows(game));

        game.Do("call StoreScreen.OnBackButtonPressed");
        Assert.False(Shows<StoreScreen>());
        Assert.Contains("TitleScreen/StoreButton/Label: STORE", game.Shown());
    }

    /// <summary>
    /// The first text of each store row: a part's name or a locked part's requirement.
    /// </summary>
    static string StoreRows(Game game)
    {
        Transform rows = game.Active<StoreScreen>().scrollAreaParent.transform;
        // GetComponentInChildren returns the first Text found on the row or its children, so only
        // that one text is read.
        return string.Join("\n", rows.Cast<Transform>().Select(row => row.GetComponentInChildren<UnityEngine.UI.Text>().text));
    }

    [Fact]
    public void CoinDisplayFollowsEveryPurchase()
    {
        using var game = new Game();
        // A fresh save starts with no coins.
        Assert.Equal("UI/CoinDisplay/Text: 0", Coins(game));
        AddCoins(game, 2);
        Assert.Equal("UI/CoinDisplay/Text: 2000", Coins(game));
        // "#2" upgrades the second character-upgrade row, so the balance moves away from 2000 by
        // its cost and any goal reward.
        game.Do("call TitleScreen.LaunchStore", "call StoreItemUpgradeCharacter#2.UpgradeButtonPressed");
        // The purchase may also complete a goal that pays coins.
        Assert.NotEqual(2000, Balance());
        Assert.Equal("UI/CoinDisplay/Text: " + Balance(), Coins(game));
        // Going from the costume select to vehicle select opens the builder with its headstart
        // button.
        game.Do("call StoreScreen.OnBackButtonPressed", "call TitleScreen.LaunchCostumeSelect", "call CostumeSelect.LaunchVehicleSelect");
        int before = Balance();
        Assert.Equal("UI/CoinDisplay/Text: " + before, Coins(game));
        game.Do("call Builder.PurchaseHeadstart");
        // The headstart costs 1000, so the display drops by exactly that from the balance just
        // read.
        Assert.Equal("UI/CoinDisplay/Text: " + (before - 1000), Coins(game));
    }

    //-----------------------------------------------------------------------------------
    // The rules they rest on

    [Fact]
    public void LockedCharacterNeedsCoinsAndCannotGoOn()
    {
        using var game = new Game();
        // Swiping left from Batman wraps to Alfred, the last character in the list.
        game.Do("call TitleScreen.LaunchCostumeSelect", "swipe left", "wait 1");
        Assert.Contains("Name: Alfred", game.Shown("CostumeSelect(Clone)"));
        // With no coins the purchase fails, and vehicle select refuses a locked character, so the
        // builder does not open.
        game.Do("call CostumeSelect.PurchaseCostume", "call CostumeSelect.LaunchVehicleSelect");
        Assert.Contains("PopupNeedCoins", game.Shown());
        Assert.Equal(0, PlayerPrefs.GetInt("save_character_unlocked_alfred"));
        Assert.False(Shows<Builder>());

        // Swiping right returns to the unlocked Batman, who can go on; the builder then shows its
        // start button.
        game.Do("swipe right", "wait 1", "call CostumeSelect.LaunchVehicleSelect");
        Assert.True(game.Active<Builder>().startGameButton.activeSelf);
        Assert.False(Shows<CostumeSelect>());
    }

    [Fact]
    public void BuilderFromCostumeSelectBuysHeadstartAndStartsTheRound()
    {
        using var game = new Game();
        // Opened from the costume select, the builder shows the headstart button, but with no
        // coins the purchase fails.
        game.Do("call TitleScreen.LaunchCostumeSelect", "call CostumeSelect.LaunchVehicleSelect", "call Builder.PurchaseHeadstart");
        Builder builder = game.Active<Builder>();
        Assert.True(builder.headstartButton.activeSelf);
        Assert.Contains("PopupNeedCoins", game.Shown());
        Assert.False(builder.headstartButtonActive.activeSelf);

        // 1000 coins buy the headstart exactly, leaving the display at 0 below.
        AddCoins(game, 1);
        game.Do("call Builder.PurchaseHeadstart");
        Assert.Equal(1, PlayerPrefs.GetInt("save_headstart"));
        Assert.True(builder.headstartButtonActive.activeSelf);
        Assert.False(builder.headstartButtonInactive.activeSelf);

        // The store replaces the builder, and back returns to the builder that opened it.
        game.Do("call Builder.LaunchStore");
        Assert.True(Shows<StoreScreen>());
        Assert.False(Shows<Builder>());
        game.Do("call StoreScreen.OnBackButtonPressed");
        Assert.True(Shows<Builder>());
        Assert.Equal("UI/CoinDisplay/Text: 0", Coins(game));

        // The wait lets the round load; the runner starts and both menus close.
        game.Do("call Builder.LaunchGame", "wait 1");
        Assert.True(Shows<GameEndlessRunner>());
        Assert.False(Shows<Builder>());
        Assert.False(Shows<TitleScreen>());
    }

    [Fact]
    public void LockedPartIsNotEquipped()
    {
        using var game = new Game();
        // "#3" is a locked chassis, so the equip is ignored and the Batmobile chassis stays
        // equipped.
        game.Do("call TitleScreen.LaunchBuilder", "call BuilderCarouselItem#3.EquipButtonPressed");
        Assert.Equal("chassis_batmobile", PlayerPrefs.GetString("save_equipped_Chassis"));
        Assert.Contains("Name: Batmobile Chassis", game.Shown("PartInfo"));
    }

    [Fact]
    public void StoreUpgradeStopsAtTheMaximumAndCompletesItsGoal()
    {
        using var game = new Game();
        // 16000 coins are enough for five upgrades in a row.
        AddCoins(game, 16);
        game.Do("call TitleScreen.LaunchStore");
        for (int i = 0; i < 5; ++i)
        {
            game.Do("call StoreItemUpgradeCharacter.UpgradeButtonPressed");
        }
        StoreItemUpgradeCharacter batarangs = game.Active<StoreItemUpgradeCharacter>();
        // The fifth upgrade reaches the maximum, fires the UpgradeMax trigger and completes the
        // upgrade goal.
        Assert.Equal("UpgradeMax", batarangs.animator.triggers.Last());
        Assert.Equal(1, PlayerPrefs.GetInt("goal_goal_upgrade_max_completed"));
        int balance = Balance();
        // A sixth press past the maximum changes neither the level, the upgrade count nor the
        // balance.
        game.Do("call StoreItemUpgradeCharacter.UpgradeButtonPressed");
        Assert.Equal(5, PlayerPrefs.GetInt("save_character_upgrade_Batarangs"));
        Assert.Equal(5, PlayerPrefs.GetInt("save_total_upgrades"));
        Assert.Equal(balance, Balance());
    }

    [Fact]
    public void StoreTabBadgesFollowTheSaveAndBackReturnsToTheOpener()
    {
        using var game = new Game();
        // The store is opened from the costume select, which back must return to.
        game.Do("key Y", "call TitleScreen.LaunchCostumeSelect", "call CostumeSelect.LaunchStore");
        StoreScreen store = game.Active<StoreScreen>();
        // Only tab 1 shows a badge at first.
        Assert.True(store.tabs[1].pushNotification.activeSelf);
        Assert.False(store.tabs[2].pushNotification.activeSelf);
        // Viewing category 1 clears its badge and deletes the part's new-in-store key from the
        // save.
        game.Do("call StoreScreen.OnCategoryChanged 1");
        Assert.False(store.tabs[1].pushNotification.activeSelf);
        Assert.False(PlayerPrefs.HasKey("save_part_new_store_chassis_catwomanbike"));

        game.Do("call StoreScreen.OnBackButtonPressed");
        Assert.True(Shows<CostumeSelect>());
        Assert.False(Shows<StoreScreen>());
    }
}
