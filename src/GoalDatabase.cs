/*
 * Loads goal definitions from a comma-separated text asset, keeps them both by ID and in file
 * order, and tracks progress for up to three active goals per round. Awake loads the table,
 * restores completed flags from PlayerPrefs, silently completes purchase and upgrade goals the
 * save data already satisfies, picks the current goals and builds the HUD display. Gameplay code
 * calls the static event methods, which add to per-goal counters stored in PlayerPrefs under
 * "goal_<guid>_int_value" and call CompleteGoal once a target is reached. CompleteGoal grants the
 * reward, writes the completed key and starts a timed notification that Update later dismisses.
 * Most static methods use the instance set in Awake without a null check, so this component must
 * be alive when they are called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class GoalDatabase : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; every static method that touches goal lists or the
    /// HUD reaches them through this field.
    /// </summary>
    private static GoalDatabase instance;

    /// <summary>
    /// Keyed by the first CSV column; LoadDatabase uses it to reject a repeated ID, keeping the
    /// first row with that ID.
    /// </summary>
    public Dictionary<string, GoalData> goalData
    {
        get;
        private set;
    }

    /// <summary>
    /// Same goals in CSV row order; BeginRound takes the first uncompleted entries from it, so row
    /// order is the order in which goals are offered.
    /// </summary>
    public List<GoalData> goalDataOrdered
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Rebuilt by BeginRound. Run events such as AvoidObstacle or PickupCollected only scan this
    /// list, while Purchase, PurchaseUpgrade and UpgradeMax scan every goal.
    /// </summary>
    public List<GoalData> currentGoals 
    {
        get;
        private set;
    }

    public enum RewardType
    {
        Coins,
        Parts
    }
    
    /// <summary>
    /// Unknown is what ParseGoalType returns for an unrecognised keyword, and LoadDatabase drops
    /// any row that gets it.
    /// </summary>
    public enum Type
    {
        AvoidObstacleJump,
        AvoidObstacleSlide,
        CollectPickup,
        CollectPickupSingleRun,
        CompleteAreaUnharmed,
        CompleteDJ,
        DestroyBoss,
        DestroyBossFast,
        DestroyBossUnharmed,
        DestroyObstacle,
        DistanceSingleRun,
        DistanceTotal,
        Purchase,
        Upgrade,
        UpgradeMax,
        VehicleMulti,
        VehicleSet,
        Unknown
    }

    /// <summary>
    /// The meaning of intValue depends on type: a target count for most goals, a time limit in
    /// seconds for DestroyBossFast, a distance for the distance goals, and a set index for
    /// VehicleSet. The bossType, pickupType and trackArea defaults are also what the parse helpers
    /// fall back to.
    /// </summary>
    [System.Serializable]
    public class GoalData
    {
        public string guid;
        
        public Type type;
        public BossDatabase.Type bossType = BossDatabase.Type.Joker;
        public OnTrackPickup.PickupType pickupType = OnTrackPickup.PickupType.Stud;
        public TrackArea trackArea = TrackArea.Batcave;
        public int intValue = 0;
        /// <summary>
        /// Snapshot of the stored progress taken in BeginRound; DistanceTotal adds the run distance
        /// to it, and CompletionPercentageAtStartOfRound divides it by the target.
        /// </summary>
        public int intValueStartOfRound;
        public bool collectAnyPowerup = false;

        public VehiclePart upgradeTargetPart;
        public Character upgradeTargetCharacter;
        public bool upgradeAnyCharacter;
        public bool upgradeAnyVehiclePart = true;
        
        /// <summary>
        /// Only one reward applies. LoadDatabase fills the vehicle part first, then the character,
        /// then coins, and CompleteGoal and BuildRewardDescription check character before part
        /// before coins.
        /// </summary>
        public CharacterData rewardCharacter;
        public VehiclePart rewardVehiclePart;
        public int rewardCoins;

        /// <summary>
        /// Mirrors whether the "goal_&lt;guid&gt;_completed" PlayerPrefs key exists; every event
        /// method skips goals with this flag set.
        /// </summary>
        public bool completed = false;

        public int skipCost = 0;
    }

    public TextAsset databaseCSV;

    [Header("MiniGoal Display")]
    public GameObject goalDisplayPrefab;
    public GameObject goalDisplayHolder;

    public Animator goalCompleteAnimator;

    public float goalCompleteDisplayDuration = 4f;
    /// <summary>
    /// Seconds since the completion notification was shown; reset to zero by each completion, so a
    /// second completion restarts the full display time.
    /// </summary>
    private float goalCompleteDisplayElapsed;

    private bool showingGoalCompleteNotification;
    
    private HUDGoalDisplay goalDisplay;
    private int totalPickupsCollectedThisRound = 0;

    /// <summary>
    /// Order matters here. The database must load before completed flags are restored, and
    /// ValidatePurchaseGoals runs before BeginRound so that goals already met by save data are not
    /// picked as current. instance is assigned first because BeginRound and CompleteGoal are static
    /// and read it.
    /// </summary>
    public void Awake()
    {
        instance = this;

        LoadDatabase();

        foreach (GoalData goal in goalDataOrdered)
        {
            // Only the presence of the key counts, not its stored value.
            goal.completed = PlayerPrefs.HasKey("goal_" + goal.guid + "_completed");
        }

        // Completes goals with the HUD notification turned off, which matters because goalDisplay
        // is not created until the block below.
        ValidatePurchaseGoals();

        // find new current goals
        BeginRound();
        
        { // set up goal display
            // The display is parented with worldPositionStays set to false so it takes the
            // holder's local layout rather than keeping its prefab world position.
            GameObject goalDisplayObject = Instantiate(goalDisplayPrefab);
            goalDisplayObject.transform.SetParent(this.goalDisplayHolder.transform, false);
            goalDisplay = goalDisplayObject.GetComponent<HUDGoalDisplay>();
        }
    }
    
    public void OnDestroy()
    {
        instance = null;
    }

    public void Update()
    {
        // While a notification is showing, time accumulates until goalCompleteDisplayDuration (4
        // seconds by default) is reached, then the "Out" trigger plays once and the flag stops
        // further counting.
        if (showingGoalCompleteNotification)
        {
            goalCompleteDisplayElapsed += Time.deltaTime;
            if (goalCompleteDisplayElapsed >= goalCompleteDisplayDuration)
            {
                goalCompleteAnimator.SetTrigger("Out");
                showingGoalCompleteNotification = false;
            }
        }
    }
    
    /// <summary>
    /// Picks the first three uncompleted goals in file order. For example, if rows one and two are
    /// completed, rows three, four and five become current. With fewer than three left the list is
    /// shorter, and it is empty once every goal is done.
    /// </summary>
    public static void BeginRound()
    {
        instance.currentGoals = new List<GoalData>();
        foreach (GoalData goal in instance.goalDataOrdered)
        {
            if (goal.completed)
            {
                continue;
            }
            
            instance.currentGoals.Add(goal);

            if (instance.currentGoals.Count >= 3)
            {
                break;
            }
        }
        
        foreach (GoalData goal in instance.currentGoals)
        {
            Debug.Log("[GoalsDatabase] current goal: " + goal.type);
            // The snapshot lets progress made during the round be compared against where it
            // started.
            goal.intValueStartOfRound = RetrieveIntValue(goal);
        }

        instance.totalPickupsCollectedThisRound = 0;
    }
    
    public static void EndRound(Player player)
    {
    }
    
    /// <summary>
    /// Ratio of current progress to target; for example 30 stored jumps against a target of 50
    /// gives 0.6. UpgradeMax instead divides the batarang upgrade level by the maximum level. A
    /// DistanceSingleRun goal never writes its stored value, so its ratio stays 0 until completion.
    /// </summary>
    public static float CompletionPercentage(GoalData targetGoal)
    {
        if (targetGoal.type == Type.UpgradeMax)
        {
            return (PlayerSaveData.CharacterUpgradeLevel(CharacterUpgradeType.Batarangs) / (float)PlayerSaveData.MaxUpgradeLevel);
        }
        
        return (float)RetrieveIntValue(targetGoal) / targetGoal.intValue;
    }

    /// <summary>
    /// Same ratio but from the snapshot taken in BeginRound; comparing it with CompletionPercentage
    /// gives the progress made since the round began.
    /// </summary>
    public static float CompletionPercentageAtStartOfRound(GoalData targetGoal)
    {
        if (targetGoal.type == Type.UpgradeMax)
        {
            return (PlayerSaveData.CharacterUpgradeLevel(CharacterUpgradeType.Batarangs) / (float)PlayerSaveData.MaxUpgradeLevel);
        }
        
        return (float)targetGoal.intValueStartOfRound / targetGoal.intValue;
    }

    public static List<GoalData> CurrentGoals()
    {
        // Returns null rather than throwing when no instance exists.
        return instance != null ? instance.currentGoals : null;
    }
    
    /// <summary>
    /// Compares by reference, so only the exact GoalData objects held in currentGoals match.
    /// </summary>
    public static bool IsCurrentGoal(GoalData targetGoal)
    {
        if (instance == null || instance.currentGoals == null)
        {
            return false;
        }
        
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal == targetGoal)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Searches every goal in file order, not just current ones, and returns the first whose reward
    /// is that part.
    /// </summary>
    public static GoalData FindGoalForVehiclePart(VehiclePart part)
    {
        foreach (GoalData goal in instance.goalDataOrdered)
        {
            if (goal.rewardVehiclePart == part)
            {
                return goal;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Jump goals count CanJump interactions and slide goals count CanSlide ones; &amp;&amp; binds
    /// tighter than ||, so each pairing is checked as a unit.
    /// </summary>
    public static void AvoidObstacle(OnTrackPlatform.InteractionTypes interactionType)
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            if (goal.type == Type.AvoidObstacleJump && interactionType == OnTrackPlatform.InteractionTypes.CanJump || goal.type == Type.AvoidObstacleSlide && interactionType == OnTrackPlatform.InteractionTypes.CanSlide)
            {
                // The running count is written to PlayerPrefs on every call, so progress survives
                // across rounds and sessions.
                if (IncrementIntValue(goal, 1) >= goal.intValue)
                {
                    CompleteGoal(goal);
                }
            }
        }
    }
    
    /// <summary>
    /// Counts a pass through the goal's track area only when the run took no deaths there.
    /// </summary>
    public static void CompleteTrackArea(TrackArea area, int deaths)
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            if (goal.type == Type.CompleteAreaUnharmed && area == goal.trackArea && deaths == 0)
            {
                if (IncrementIntValue(goal, 1) >= goal.intValue)
                {
                    CompleteGoal(goal);
                }
            }
        }
    }
    
    public static void CompleteDJMode()
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            if (goal.type == Type.CompleteDJ)
            {
                if (IncrementIntValue(goal, 1) >= goal.intValue)
                {
                    CompleteGoal(goal);
                }
            }
        }
    }

    public static void DestroyObstacle()
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            if (goal.type == Type.DestroyObstacle)
            {
                if (IncrementIntValue(goal, 1) >= goal.intValue)
                {
                    CompleteGoal(goal);
                }
            }
        }
    }
    
    /// <summary>
    /// DestroyBoss counts every kill of the matching boss, DestroyBossFast completes on a single
    /// fast kill, and DestroyBossUnharmed counts only kills where the player took no hits.
    /// </summary>
    public static void BossDefeated(BossDatabase.Type type, float time, int playerHits)
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            switch (goal.type)
            {
                case Type.DestroyBoss:
                    if (goal.bossType == type)
                    {
                        if (IncrementIntValue(goal, 1) >= goal.intValue)
                        {
                            CompleteGoal(goal);
                        }
                    }
                    break;
                case Type.DestroyBossFast:
                    // For DestroyBossFast, intValue is the time limit in seconds: one kill within it
                    // completes the goal.
                    if (goal.bossType == type && time <= goal.intValue)
                    {
                        CompleteGoal(goal);
                    }
                    break;
                case Type.DestroyBossUnharmed:
                    if (goal.bossType == type && playerHits == 0)
                    {
                        if (IncrementIntValue(goal, 1) >= goal.intValue)
                        {
                            CompleteGoal(goal);
                        }
                    }
                    break;
            }
        }
    }
    
    public static void DistanceReached(float distance)
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            // For a single-run goal only the distance of this call is compared, and nothing is
            // stored. A single run has to reach the target, for example 1000 for "Travel 1000m".
            if (goal.type == Type.DistanceSingleRun && distance >= goal.intValue)
            {
                CompleteGoal(goal);
            }
            // A total-distance goal stores its value at the start of the round plus this run's
            // distance.
            if (goal.type == Type.DistanceTotal)
            {
                // The cast truncates, so 250.9 becomes 250. Because the value is rebuilt from the
                // start-of-round snapshot each call, repeated calls with a growing distance
                // overwrite rather than double-count; for example a snapshot of 4000 plus a
                // distance of 750 stores 4750.
                int totalDistance = goal.intValueStartOfRound + (int)distance;
                PlayerPrefs.SetInt("goal_" + goal.guid + "_int_value", totalDistance);
                if (totalDistance >= goal.intValue)
                {
                    CompleteGoal(goal);
                }
            }
        }
    }
    
    /// <summary>
    /// A goal for a named pickup matches only that type. An any-powerup goal matches every type
    /// except Stud, so a Stud pickup never advances it.
    /// </summary>
    public static void PickupCollected(OnTrackPickup.PickupType type, int amount, int[] totals)
    {
        instance.totalPickupsCollectedThisRound += amount;
        
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            if (goal.type == Type.CollectPickup)
            {
                bool match = !goal.collectAnyPowerup && goal.pickupType == type;
                if (type != OnTrackPickup.PickupType.Stud)
                {
                    if (goal.collectAnyPowerup)
                    {
                        match = true;
                    }
                }
                
                if (match)
                {
                    if (IncrementIntValue(goal, amount) >= goal.intValue)
                    {
                        CompleteGoal(goal);
                    }
                }
            }
            if (goal.type == Type.CollectPickupSingleRun)
            {
                // totals is indexed by the pickup type's integer value, so it needs an entry for
                // each type passed in.
                if (!goal.collectAnyPowerup && goal.pickupType == type && totals[(int)type] >= goal.intValue)
                {
                    CompleteGoal(goal);
                }
                
                // For any-powerup single-run goals only the amount of this one call is compared,
                // not a running total.
                if (goal.collectAnyPowerup && type != OnTrackPickup.PickupType.Stud && amount >= goal.intValue)
                {
                    CompleteGoal(goal);
                }
            }
        }
    }
    
    /// <summary>
    /// Scans all goals, not only current ones. The stored value is overwritten with the save data
    /// total, which is also what RetrieveIntValue reads for this type.
    /// </summary>
    public static void Purchase()
    {
        int totalPurchases = PlayerSaveData.TotalPurchases();
        foreach (GoalData goal in instance.goalDataOrdered)
        {
            if (goal.completed || goal.type != Type.Purchase)
            {
                continue;
            }
            PlayerPrefs.SetInt("goal_" + goal.guid + "_int_value", totalPurchases);
            if (totalPurchases >= goal.intValue)
            {
                CompleteGoal(goal);
            }
        }
    }
    
    public static void PurchaseUpgrade()
    {
        int totalUpgrades = PlayerSaveData.TotalUpgrades();
        foreach (GoalData goal in instance.goalDataOrdered)
        {
            if (goal.completed || goal.type != Type.Upgrade)
            {
                continue;
            }
            PlayerPrefs.SetInt("goal_" + goal.guid + "_int_value", totalUpgrades);
            if (totalUpgrades >= goal.intValue)
            {
                CompleteGoal(goal);
            }
        }
    }
    
    /// <summary>
    /// Every uncompleted UpgradeMax goal completes when the Batarangs upgrade type is passed; the
    /// upgrade level itself is not read here.
    /// </summary>
    public static void UpgradeMax(CharacterUpgradeType upgradeType)
    {
        foreach (GoalData goal in instance.goalDataOrdered)
        {
            if (goal.completed || goal.type != Type.UpgradeMax)
            {
                continue;
            }

            if (upgradeType == CharacterUpgradeType.Batarangs)
            {
                CompleteGoal(goal);
            }
        }
    }
    
    public static void VehicleChosen()
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (goal.completed)
            {
                continue;
            }
            if (goal.type != Type.VehicleSet && goal.type != Type.VehicleMulti)
            {
                continue;
            }
        
            // The four equipped parts are read again for each matching goal.
            VehiclePart c = PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Chassis);
            VehiclePart h = PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Hood);
            VehiclePart w = PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Weapon);
            VehiclePart t = PlayerSaveData.GetEquippedVehiclePart(VehiclePart.Type.Wheel);

            // VehicleSet needs all four parts to share a setIndex equal to intValue. VehicleMulti
            // needs four pairwise distinct set indices, checked by the six comparisons below; for
            // example sets 0, 1, 2, 3 complete it, while 0, 1, 2, 1 do not.
            if (goal.type == Type.VehicleSet)
            {
                if (c.setIndex == goal.intValue && h.setIndex == goal.intValue && w.setIndex == goal.intValue && t.setIndex == goal.intValue)
                {
                    CompleteGoal(goal);
                }
            }
            else if (goal.type == Type.VehicleMulti)
            {
                if (c.setIndex != h.setIndex && c.setIndex != w.setIndex && c.setIndex != t.setIndex &&
                    h.setIndex != w.setIndex && h.setIndex != t.setIndex &&
                    w.setIndex != t.setIndex)
                {
                    CompleteGoal(goal);
                }
            }
        }
    }
    
    /// <summary>
    /// The reward is granted before the completed key is written. Coins are the fallback, and
    /// rewardCoins is 0 when a row gave none. The goal stays in currentGoals, and the other methods
    /// skip it through the completed flag.
    /// </summary>
    public static void CompleteGoal(GoalData goal, bool showHUDDisplay = true)
    {
        Debug.Log("[GoalDatabase] complete: " + goal.type + " " + showHUDDisplay); 
            
        if (goal.rewardCharacter != null)
        {
            PlayerSaveData.UnlockCharacter(goal.rewardCharacter);
        }
        else if (goal.rewardVehiclePart != null)
        {
            PlayerSaveData.UnlockVehiclePart(goal.rewardVehiclePart, true);
        }
        else
        {
            PlayerSaveData.AddCurrency(PlayerSaveData.CurrencyType.Coins, goal.rewardCoins);
        }
        
        PlayerPrefs.SetInt("goal_" + goal.guid + "_completed", 1);
        goal.completed = true;

        if (showHUDDisplay)
        {
            // The animator object is activated before the trigger is set, and the timer reset here
            // restarts Update's countdown.
            instance.goalCompleteAnimator.gameObject.SetActive(true);
            instance.goalCompleteAnimator.SetTrigger("In");
            instance.goalDisplay.Initialise(goal, true);
            instance.showingGoalCompleteNotification = true;
            instance.goalCompleteDisplayElapsed = 0f;
        }
    }
    
    /// <summary>
    /// Completes only the first uncompleted current goal, with its reward and notification. It sets
    /// the stored counter to the target first so progress reads as full.
    /// </summary>
    public static void ForceCompleteNextGoal()
    {
        foreach (GoalData goal in instance.currentGoals)
        {
            if (!goal.completed)
            {
                PlayerPrefs.SetInt("goal_" + goal.guid + "_int_value", goal.intValue);
                CompleteGoal(goal);
                return;
            }
        }
    }
    
    /// <summary>
    /// Writes only the PlayerPrefs keys. It grants no rewards and leaves the in-memory completed
    /// flags unchanged, so those flags reflect the change only on the next Awake.
    /// </summary>
    public static void ForceCompleteAllGoals()
    {
        foreach (GoalData goal in instance.goalDataOrdered)
        {
            if (!goal.completed)
            {
                PlayerPrefs.SetInt("goal_" + goal.guid + "_int_value", goal.intValue);
                PlayerPrefs.SetInt("goal_" + goal.guid + "_completed", 1);
            }
        }
    }
    
    /// <summary>
    /// Reads the stored value, adds the amount and writes it back. For example, 4 stored plus 1
    /// returns 5, which the caller compares with the target.
    /// </summary>
    private static int IncrementIntValue(GoalData goal, int amount)
    {
        int value = RetrieveIntValue(goal) + amount;
        PlayerPrefs.SetInt("goal_" + goal.guid + "_int_value", value);
        return value;
    }

    /// <summary>
    /// Purchase, Upgrade and UpgradeMax take progress from save data, while every other type uses
    /// its PlayerPrefs counter, which is 0 if it was never written.
    /// </summary>
    private static int RetrieveIntValue(GoalData goal)
    {
        if (goal.type == Type.Purchase)
        {
            return PlayerSaveData.TotalPurchases();
        }
        if (goal.type == Type.Upgrade)
        {
            return PlayerSaveData.TotalUpgrades();
        }
        if (goal.type == Type.UpgradeMax)
        {
            return PlayerSaveData.CharacterUpgradeLevel(CharacterUpgradeType.Batarangs);
        }
        
        return PlayerPrefs.GetInt("goal_" + goal.guid + "_int_value", 0);
    }

    /// <summary>
    /// Builds display text through LocManager, using the singular wording when intValue is 1 where
    /// a case offers one. Pickup and area names are passed as raw enum names. Types with no
    /// returning case, VehicleSet among them, reach the fallback text at the end.
    /// </summary>
    public static string BuildGoalDescription(GoalData goal)
    {
        // Looked up for every goal, though only the boss cases use it.
        string bossName = BossDatabase.DisplayName(goal.bossType);

        switch (goal.type)
        {
            case Type.AvoidObstacleJump:
                return LocManager.BuildString(
                    "Jump over {number} obstacles.", 
                    goal.intValue);
            case Type.AvoidObstacleSlide:
                return LocManager.BuildString(
                    "Slide under {number} obstacles.", 
                    goal.intValue);
            case Type.CollectPickup:
                return LocManager.BuildString(
                    "Collect {number} {name} pickups.", 
                    goal.pickupType.ToString(),
                    goal.intValue);
            case Type.CollectPickupSingleRun:
                return LocManager.BuildString(
                    "Collect {number} {name} pickups in a single run.",
                    goal.pickupType.ToString(),
                    goal.intValue);
            case Type.CompleteAreaUnharmed:
                return LocManager.BuildString(
                    "Survive {name} unharmed.",
                    goal.trackArea.ToString());
            case Type.CompleteDJ:
                if (goal.intValue == 1)
                {
                    return LocManager.Translate("Complete DJ Mode.", LocManager.Category.Game);
                }

                return LocManager.BuildString(
                    "Complete DJ Mode {number} times.",
                    goal.intValue);
            case Type.DestroyBoss:
                if (goal.intValue == 1)
                {
                    return LocManager.BuildString(
                        "Defeat {name}.",
                        bossName);
                }

                return LocManager.BuildString(
                    "Defeat {name} {number} times.",
                    bossName,
                    goal.intValue);
            case Type.DestroyBossFast:
                return LocManager.BuildString(
                    "Defeat {name} within {number} seconds.",
                    bossName,
                    goal.intValue);
            case Type.DestroyBossUnharmed:
                if (goal.intValue == 1)
                {
                    return LocManager.BuildString(
                        "Defeat {name} unharmed.",
                        bossName);
                }

                return LocManager.BuildString(
                    "Defeat {name} unharmed, {number} times.",
                    bossName,
                    goal.intValue);
            case Type.DestroyObstacle:
                return LocManager.BuildString(
                    "Destroy {number} obstacles using batarangs.",
                    goal.intValue);
            case Type.DistanceSingleRun:
                return LocManager.BuildString(
                    "Travel {number}m in a single run.", 
                    goal.intValue);
            case Type.DistanceTotal:
                return LocManager.BuildString(
                    "Travel {number}m in total.", 
                    goal.intValue);
            case Type.Purchase:
                return LocManager.BuildString(
                    "Make {number} purchases from the store.",
                    goal.intValue);
            case Type.Upgrade:
                return LocManager.BuildString(
                    "Upgrade your vehicle parts {number} times.",
                    goal.intValue);
            case Type.UpgradeMax:
                return LocManager.BuildString(
                    "Fully upgrade your batarangs.",
                    goal.intValue);
            case Type.VehicleMulti:
                return LocManager.Translate("Drive using parts from 4 different vehicles.", LocManager.Category.Game);
            case Type.VehicleSet:
                break;
        }

        return "unknown goal";
    }

    /// <summary>
    /// Uses the same reward order as CompleteGoal: character, then vehicle part, then coins.
    /// </summary>
    public static string BuildRewardDescription(GoalData goal)
    {
        if (goal.rewardCharacter != null)
        {
            return LocManager.BuildString("Character: {name}", goal.rewardCharacter.displayName);
        }
        if (goal.rewardVehiclePart != null)
        {
            return LocManager.BuildString("Vehicle Part: {name}", goal.rewardVehiclePart.DisplayName());
        }
        
        return LocManager.BuildString("{number} Coins!", goal.rewardCoins);
    }

    /// <summary>
    /// Each kept row has six columns: ID, type keyword, a qualifier (pickup, boss or area name, or
    /// any_powerup), intValue, the reward (vehicle part ID, character ID or coin count), and skip
    /// cost. int.Parse throws on a non-numeric value, and a short row throws when indexed, so one
    /// bad row stops the whole load.
    /// </summary>
    private void LoadDatabase()
    {
        goalData = new Dictionary<string, GoalData>();
        goalDataOrdered = new List<GoalData>();
        string[] lines = databaseCSV.text.Split('\n');
        foreach (string line in lines)
        {
            // Trimming each line and term also strips the carriage return left by Windows line
            // endings.
            string[] terms = line.Trim().Split(',');
            for (int i = 0; i < terms.Length; ++i)
            {
                terms[i] = terms[i].Trim();
            }
            // Blank lines, and lines whose first term starts with '#', are skipped as comments.
            if (string.IsNullOrEmpty(terms[0]) || terms[0][0] == '#')
            {
                continue;
            }
            
            GoalData g = new GoalData();
            g.guid = terms[0];

            if (goalData.ContainsKey(terms[0]))
            {
                Debug.Log("[GoalDatabase] duplicate goal ID: " + terms[0]);
                continue;
            }
            
            g.type = ParseGoalType(terms[1]);
            if (g.type == Type.Unknown)
            {
                Debug.Log("[GoalDatabase] unknown goal type: " + terms[1] + " for goal: " + terms[0]);
                continue;
            }

            if (g.type == Type.CollectPickup || g.type == Type.CollectPickupSingleRun)
            {
                if (terms[2] == "any_powerup")
                {
                    g.collectAnyPowerup = true;
                }
                else
                {
                    g.pickupType = ParsePickupType(terms[2]);
                    g.collectAnyPowerup = false;
                }
            }
            if (g.type == Type.DestroyBoss || g.type == Type.DestroyBossFast || g.type == Type.DestroyBossUnharmed)
            {
                g.bossType = ParseBossType(terms[2]);
            }
            if (g.type == Type.CompleteAreaUnharmed)
            {
                g.trackArea = ParseTrackArea(terms[2]);
            }

            g.intValue = int.Parse(terms[3]);
            // The reward column is tried as a vehicle part ID, then a character ID, and only then
            // parsed as a coin count.
            g.rewardVehiclePart = VehiclePartDatabase.FindPart(terms[4]);
            if (g.rewardVehiclePart == null)
            {
                g.rewardCharacter = CharacterDatabase.GetCharacterData(terms[4]);
                if (g.rewardCharacter == null)
                {
                    g.rewardCoins = int.Parse(terms[4]);
                }
            }
            g.skipCost = int.Parse(terms[5]);
            
            goalData.Add(g.guid, g);
            goalDataOrdered.Add(g);
        }
        
        Debug.Log("[GoalDatabase] loaded: " + goalDataOrdered.Count);
    }
    
    /// <summary>
    /// Matching is exact and case-sensitive.
    /// </summary>
    private Type ParseGoalType(string type)
    {
        if (type == "avoid_jump")
        {
            return Type.AvoidObstacleJump;
        }
        if (type == "avoid_slide")
        {
            return Type.AvoidObstacleSlide;
        }
        if (type == "collect")
        {
            return Type.CollectPickup;
        }
        if (type == "collect_single_run")
        {
            return Type.CollectPickupSingleRun;
        }
        if (type == "complete_unharmed")
        {
            return Type.CompleteAreaUnharmed;
        }
        if (type == "complete_dj")
        {
            return Type.CompleteDJ;
        }
        if (type == "destroy_boss")
        {
            return Type.DestroyBoss;
        }
        if (type == "destroy_boss_fast")
        {
            return Type.DestroyBossFast;
        }
        if (type == "destroy_boss_unharmed")
        {
            return Type.DestroyBossUnharmed;
        }
        if (type == "destroy_obstacle")
        {
            return Type.DestroyObstacle;
        }
        if (type == "distance_single_run")
        {
            return Type.DistanceSingleRun;
        }
        if (type == "distance_total")
        {
            return Type.DistanceTotal;
        }
        if (type == "purchase")
        {
            return Type.Purchase;
        }
        if (type == "upgrade")
        {
            return Type.Upgrade;
        }
        if (type == "upgrade_max")
        {
            return Type.UpgradeMax;
        }
        if (type == "vehicle_multi")
        {
            return Type.VehicleMulti;
        }
        if (type == "vehicle_set")
        {
            return Type.VehicleSet;
        }
        
        return Type.Unknown;
    }
    
    /// <summary>
    /// The CSV value must be the lowercased enum name; for example "joker" matches Joker. Anything
    /// else logs a message and falls back to Joker.
    /// </summary>
    private BossDatabase.Type ParseBossType(string type)
    {
        string[] names = Enum.GetNames(typeof(BossDatabase.Type));
        var values = Enum.GetValues(typeof(BossDatabase.Type)) as BossDatabase.Type[];
        for (int i = 0; i < names.Length; ++i)
        {
            if (type == names[i].ToLower())
            {
                return values[i];
            }
        }
        
        Debug.Log("[GoalDatabase] could not parse boss type: " + type);
        return BossDatabase.Type.Joker;
    }

    /// <summary>
    /// Returns the position of the matching name cast to TrackArea, so the result matches the named
    /// member only when the enum values run 0, 1, 2 in declaration order. An unmatched value falls
    /// back to Batcave without logging.
    /// </summary>
    private TrackArea ParseTrackArea(string type)
    {
        string[] names = Enum.GetNames(typeof(TrackArea));
        for (int i = 0; i < names.Length; ++i)
        {
            if (type == names[i].ToLower())
            {
                return (TrackArea)i;
            }
        }
        return TrackArea.Batcave;
    }
    
    /// <summary>
    /// Same lowercase name matching as ParseBossType, falling back to Stud with a log message.
    /// </summary>
    private OnTrackPickup.PickupType ParsePickupType(string type)
    {
        string[] names = Enum.GetNames(typeof(OnTrackPickup.PickupType));
        var values = Enum.GetValues(typeof(OnTrackPickup.PickupType)) as OnTrackPickup.PickupType[];
        for (int i = 0; i < names.Length; ++i)
        {
            if (type == names[i].ToLower())
            {
                return values[i];
            }
        }
        
        Debug.Log("[GoalDatabase] could not parse pickup type: " + type);
        return OnTrackPickup.PickupType.Stud;
    }
    
    /// <summary>
    /// Completes purchase, upgrade and max-upgrade goals that save data already satisfies, with no
    /// HUD notification, so it can run in Awake before the goal display exists.
    /// </summary>
    public void ValidatePurchaseGoals()
    {
        foreach (GoalData goal in goalDataOrdered)
        {
            if (goal.completed)
            {
                continue;
            }
            if (goal.type == Type.Purchase && PlayerSaveData.TotalPurchases() >= goal.intValue)
            {
                CompleteGoal(goal, false);
            }
            if (goal.type == Type.Upgrade && PlayerSaveData.TotalUpgrades() >= goal.intValue)
            {
                CompleteGoal(goal, false);
            }
            if (goal.type == Type.UpgradeMax && PlayerSaveData.IsCharacterUpgradeLevelMax(CharacterUpgradeType.Batarangs))
            {
                CompleteGoal(goal, false);
            }
        }
    }
}
