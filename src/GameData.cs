/*
 * Holds the upgrade cost lists and base player values as a scene component that it exposes through
 * the static instance, which Awake sets and OnDestroy clears. The static Calculate methods add the
 * player's saved upgrade level to these base values, so they need a live GameData. Update maps
 * keys to save-data actions: resetting the save, marking the tutorial done, unlocking content,
 * adding coins and completing all goals.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData : MonoBehaviour 
{
    public static GameData                      instance;

    [Header("Character Upgrade Costs")]
    public List<int>                            batarangUpgradeCosts;
    public List<int>                            magnetUpgradeCosts;
    public List<int>                            shieldUpgradeCosts;

    [Header("Vehicle Upgrade Costs")]
    public List<int>                            commonUpgradeCosts;
    public List<int>                            rareUpgradeCosts;
    public List<int>                            epicUpgradeCosts;

    [Header("Player")]
    public int                                  baseProjectileCount = 3;
    public float                                baseMagnetDuration  = 10.0f;
	/// <summary>
	/// Added once per Magnet upgrade level on top of baseMagnetDuration.
	/// </summary>
	public float                                magnetExtraDurationPerUpgrade = 1.0f;
    public float                                baseShieldDuration  = 4.0f;
	/// <summary>
	/// Added once per Shield upgrade level on top of baseShieldDuration.
	/// </summary>
	public float                                shieldExtraDurationPerUpgrade = 1.0f;

    public int                                  headstartCost = 1000;

	//-----------------------------------------------------------------------------------

	private void Awake()
	{
		instance = this;
	}

    //-----------------------------------------------------------------------------------

    private void OnDestroy()
    {
        instance = null;
    }

	//-----------------------------------------------------------------------------------

	private void Update()
	{
		// Each key is checked on its own, so several actions can run in the same frame.
		if( Input.GetKeyDown(KeyCode.R) )
		{
            PlayerSaveData.ResetSaveData();
		}

        if (Input.GetKeyDown(KeyCode.T))
        {
            PlayerSaveData.TutorialCompleted();
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            GameData.UnlockEverything();
        }

        if(Input.GetKeyDown(KeyCode.Y))
        {
            // Looks the part up by its database name and unlocks it with the same flag that
            // UnlockEverything passes.
            PlayerSaveData.UnlockVehiclePart(VehiclePartDatabase.FindPart("chassis_catwomanbike"), true);
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            PlayerSaveData.AddCurrency(PlayerSaveData.CurrencyType.Coins, 1000);
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            GoalDatabase.ForceCompleteAllGoals();
        }
    }

    //-----------------------------------------------------------------------------------

    public static int CalculatePlayerProjectileCount()
    {
        // With the default base of 3 and a Batarangs level of 2, this returns 5.
        return GameData.instance.baseProjectileCount + PlayerSaveData.CharacterUpgradeLevel(CharacterUpgradeType.Batarangs);
    }


    //-----------------------------------------------------------------------------------

    public static float CalculatePlayerMagnetDuration()
    {
        int upgradeLevel = PlayerSaveData.CharacterUpgradeLevel(CharacterUpgradeType.Magnet);
        // With the defaults of 10.0 and 1.0 per level, a Magnet level of 3 gives 13.0.
        return GameData.instance.baseMagnetDuration + GameData.instance.magnetExtraDurationPerUpgrade * upgradeLevel;
    }

    //-----------------------------------------------------------------------------------
    
    public static float CalculatePlayerShieldDuration()
    {
        int upgradeLevel = PlayerSaveData.CharacterUpgradeLevel(CharacterUpgradeType.Shield);
        // With the defaults of 4.0 and 1.0 per level, a Shield level of 2 gives 6.0.
        return GameData.instance.baseShieldDuration + GameData.instance.shieldExtraDurationPerUpgrade * upgradeLevel;
    }
    
    //-----------------------------------------------------------------------------------

    public static void UnlockEverything()
    {
        // Unlocks every character the database returns, then every vehicle part, through the same
        // save-data calls used for single unlocks.
        foreach (CharacterData character in CharacterDatabase.GetCharacterData())
        {
            PlayerSaveData.UnlockCharacter(character);
        }

        foreach (VehiclePart part in VehiclePartDatabase.PartList())
        {
            PlayerSaveData.UnlockVehiclePart(part, true);
        }
   }
}
