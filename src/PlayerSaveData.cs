using System;
using UnityEngine;

/// <summary>
/// The player's save, kept in PlayerPrefs under "save_" keys: coins, unlocks, equipped parts,
/// upgrade levels, settings, the age gate answer, video consent and the "new part" flags.
/// </summary>
public static class PlayerSaveData
{
    public enum CurrencyType
    {
        Coins
    }

    /// <summary>
    /// Highest upgrade level of a character boost or a vehicle part: five stars in the store.
    /// </summary>
    public const int MaxUpgradeLevel = 5;

    private const string initialisedKey = "save_initialised";

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Called at every start. A new player gets the first character of the table and the first
    /// part of each type, unlocked and in use.
    /// </summary>
    public static void InitialiseDefaultSaveData()
    {
        if (PlayerPrefs.HasKey(initialisedKey))
        {
            return;
        }

        CharacterData character = CharacterDatabase.GetCharacterData()[0];
        UnlockCharacter(character);
        SetCurrentCharacter(character.identifier);

        foreach (VehiclePart.Type type in Enum.GetValues(typeof(VehiclePart.Type)))
        {
            VehiclePart part = VehiclePartDatabase.PartList(type)[0];
            UnlockVehiclePart(part, false);
            EquipVehiclePart(part);
        }

        PlayerPrefs.SetInt(initialisedKey, 1);
    }

    /// <summary>
    /// Clears the save and the goals' progress, then sets up a new player.
    /// </summary>
    public static void ResetSaveData()
    {
        PlayerPrefs.DeleteAll();
        InitialiseDefaultSaveData();
    }

    //-----------------------------------------------------------------------------------
    // Tutorial

    public static bool HasTutorialBeenDisplayed()
    {
        return GetBool("save_tutorial_displayed");
    }

    public static void TutorialCompleted()
    {
        SetBool("save_tutorial_displayed", true);
    }

    //-----------------------------------------------------------------------------------
    // Currency and purchases

    public static int GetCurrency(CurrencyType type)
    {
        return PlayerPrefs.GetInt("save_currency_" + type, 0);
    }

    public static void AddCurrency(CurrencyType type, int amount)
    {
        PlayerPrefs.SetInt("save_currency_" + type, GetCurrency(type) + amount);
    }

    /// <summary>
    /// Spends cost if the balance covers it; otherwise spends nothing and returns false.
    /// </summary>
    public static bool Purchase(CurrencyType type, int cost)
    {
        int balance = GetCurrency(type);
        if (balance < cost)
        {
            return false;
        }
        PlayerPrefs.SetInt("save_currency_" + type, balance - cost);
        return true;
    }

    /// <summary>
    /// Counts a character bought, and lets the goals see the new purchase total.
    /// </summary>
    public static void PurchaseCharacter()
    {
        PlayerPrefs.SetInt("save_total_purchases", TotalPurchases() + 1);
        GoalDatabase.Purchase();
    }

    /// <summary>
    /// Counts an upgrade bought in the store, which is also a purchase, and lets the goals see
    /// both totals.
    /// </summary>
    public static void PurchaseUpgrade()
    {
        PlayerPrefs.SetInt("save_total_upgrades", TotalUpgrades() + 1);
        PlayerPrefs.SetInt("save_total_purchases", TotalPurchases() + 1);
        GoalDatabase.PurchaseUpgrade();
        GoalDatabase.Purchase();
    }

    public static int TotalPurchases()
    {
        return PlayerPrefs.GetInt("save_total_purchases", 0);
    }

    public static int TotalUpgrades()
    {
        return PlayerPrefs.GetInt("save_total_upgrades", 0);
    }

    //-----------------------------------------------------------------------------------
    // Characters

    public static string CurrentCharacter()
    {
        return PlayerPrefs.GetString("save_current_character", string.Empty);
    }

    public static void SetCurrentCharacter(string identifier)
    {
        PlayerPrefs.SetString("save_current_character", identifier);
    }

    public static bool IsCharacterUnlocked(CharacterData character)
    {
        return GetBool("save_character_unlocked_" + character.identifier);
    }

    public static void UnlockCharacter(CharacterData character)
    {
        SetBool("save_character_unlocked_" + character.identifier, true);
    }

    public static int CharacterUpgradeLevel(CharacterUpgradeType type)
    {
        return PlayerPrefs.GetInt("save_character_upgrade_" + type, 0);
    }

    /// <summary>
    /// Raises the level by one, up to MaxUpgradeLevel, and returns the new level.
    /// </summary>
    public static int IncrementCharacterUpgradeLevel(CharacterUpgradeType type)
    {
        int level = Mathf.Min(CharacterUpgradeLevel(type) + 1, MaxUpgradeLevel);
        PlayerPrefs.SetInt("save_character_upgrade_" + type, level);
        return level;
    }

    public static bool IsCharacterUpgradeLevelMax(CharacterUpgradeType type)
    {
        return CharacterUpgradeLevel(type) >= MaxUpgradeLevel;
    }

    //-----------------------------------------------------------------------------------
    // Vehicle parts

    /// <summary>
    /// Null if nothing of that type was ever equipped.
    /// </summary>
    public static VehiclePart GetEquippedVehiclePart(VehiclePart.Type type)
    {
        return VehiclePartDatabase.FindPart(PlayerPrefs.GetString("save_equipped_" + type, string.Empty));
    }

    public static void EquipVehiclePart(VehiclePart part)
    {
        PlayerPrefs.SetString("save_equipped_" + part.type, part.uuid);
    }

    public static bool IsVehiclePartUnlocked(VehiclePart part)
    {
        return GetBool("save_part_unlocked_" + part.uuid);
    }

    /// <summary>
    /// With notify, a part that was locked until now is flagged "new" in both the builder and
    /// the store until the player looks at it there.
    /// </summary>
    public static void UnlockVehiclePart(VehiclePart part, bool notify)
    {
        if (notify && !IsVehiclePartUnlocked(part))
        {
            SetBool("save_part_new_builder_" + part.uuid, true);
            SetBool("save_part_new_store_" + part.uuid, true);
        }
        SetBool("save_part_unlocked_" + part.uuid, true);
    }

    public static int VehiclePartUpgradeLevel(VehiclePart part)
    {
        return PlayerPrefs.GetInt("save_part_upgrade_" + part.uuid, 0);
    }

    /// <summary>
    /// Raises the level by one, up to MaxUpgradeLevel, and returns the new level.
    /// </summary>
    public static int IncrementVehiclePartUpgradeLevel(VehiclePart part)
    {
        int level = Mathf.Min(VehiclePartUpgradeLevel(part) + 1, MaxUpgradeLevel);
        PlayerPrefs.SetInt("save_part_upgrade_" + part.uuid, level);
        return level;
    }

    //-----------------------------------------------------------------------------------
    // "New part" notifications

    public static bool ShowPushNotification_TitleScreen_Builder()
    {
        return VehiclePartDatabase.PartList().Exists(ShowPushNotification_Builder_Part);
    }

    public static bool ShowPushNotification_TitleScreen_Store()
    {
        return VehiclePartDatabase.PartList().Exists(ShowPushNotification_Store_Part);
    }

    public static bool ShowPushNotification_Builder_Category(VehiclePart.Type type)
    {
        return VehiclePartDatabase.PartList(type).Exists(ShowPushNotification_Builder_Part);
    }

    public static bool ShowPushNotification_Store_Category(VehiclePart.Type type)
    {
        return VehiclePartDatabase.PartList(type).Exists(ShowPushNotification_Store_Part);
    }

    public static bool ShowPushNotification_Builder_Part(VehiclePart part)
    {
        return GetBool("save_part_new_builder_" + part.uuid);
    }

    public static bool ShowPushNotification_Store_Part(VehiclePart part)
    {
        return GetBool("save_part_new_store_" + part.uuid);
    }

    public static void RemoveVehiclePartNotification_Builder(VehiclePart part)
    {
        PlayerPrefs.DeleteKey("save_part_new_builder_" + part.uuid);
    }

    public static void RemoveVehiclePartNotification_Store(VehiclePart part)
    {
        PlayerPrefs.DeleteKey("save_part_new_store_" + part.uuid);
    }

    //-----------------------------------------------------------------------------------
    // Run options

    public static bool IsHeadstartActive()
    {
        return GetBool("save_headstart");
    }

    public static void SetHeadstartActive(bool active)
    {
        SetBool("save_headstart", active);
    }

    /// <summary>
    /// True until SetRandomBossOrder is called, after the last boss of the default order falls.
    /// </summary>
    public static bool UseDefaultBossOrder()
    {
        return !GetBool("save_random_boss_order");
    }

    public static void SetRandomBossOrder()
    {
        SetBool("save_random_boss_order", true);
    }

    //-----------------------------------------------------------------------------------
    // Audio

    public static bool IsMusicMuted()
    {
        return GetBool("save_music_muted");
    }

    public static bool IsSFXMuted()
    {
        return GetBool("save_sfx_muted");
    }

    public static void MuteMusic(bool mute)
    {
        SetBool("save_music_muted", mute);
    }

    public static void MuteSFX(bool mute)
    {
        SetBool("save_sfx_muted", mute);
    }

    //-----------------------------------------------------------------------------------
    // Age gate and videos

    /// <summary>
    /// True until the age gate has been answered.
    /// </summary>
    public static bool ShowAgeGate()
    {
        return !GetBool("save_age_gate_answered");
    }

    /// <summary>
    /// False until the age gate has been answered as over age.
    /// </summary>
    public static bool IsOverAge()
    {
        return GetBool("save_over_age");
    }

    /// <summary>
    /// Records the player's answer to the age gate.
    /// </summary>
    public static void SetAgeGateAnswer(bool overAge)
    {
        SetBool("save_over_age", overAge);
        SetBool("save_age_gate_answered", true);
    }

    public static bool CanStreamVideos()
    {
        return GetBool("save_video_streaming");
    }

    public static void AllowVideoStreaming(bool allow)
    {
        SetBool("save_video_streaming", allow);
    }

    public static bool HasWatchedVideo(VideoData video)
    {
        return GetBool("save_video_watched_" + video.guid);
    }

    public static void VideoWatched(VideoData video)
    {
        SetBool("save_video_watched_" + video.guid, true);
    }

    //-----------------------------------------------------------------------------------

    private static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key, 0) != 0;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
