/*
 * Runs one endless-runner round from launch to the return to the title screen. It owns the player
 * and track that it instantiates in Awake and freezes them through the static Track.timeScale. A
 * death runs BeginPlayerDeathSequence, then EndPlayerDeathSequence and a fade, then either DJ mode
 * as a continue or the end-of-round screen; a DJ-mode success revives the player. Bosses pass
 * through OnTriggerBoss, OnBossDefeated and OnBossDestroyed, which share currentBoss, the boss
 * ordering and its index. Destroying a naturally progressed boss starts an area transition whose
 * callbacks run in order: trigger, first fade-out, second fade-out, then fade-in.
 */
using System;

using UnityEngine;


public class GameEndlessRunner : MonoBehaviour 
{	
	public TitleScreen			                titleScreen;
    public DJMode               	            djMode;
    /// <summary>
    /// Created in LaunchGame and handed to djMode on each continue.
    /// </summary>
    private DJModeBackground                    djModeBackground;
	public EOR					                eor;
	public HUD					                hud;	
	public PauseMenu			                pauseMenu;

	public GameObject			                playerPrefab;
	public GameObject			                trackPrefab;

    public Player                               player                  { get; private set; }		
	public Track				                track                   { get; private set; }		
    /// <summary>
    /// Not null only while a boss is alive. OnTriggerBoss refuses to create a second one, and
    /// Update times it.
    /// </summary>
    public GameObject                           currentBoss             { get; private set; }
    public BossDatabase.Type                    currentBossType         { get; private set; }
    
	public bool				                    debugChunkName;
    
	public FollowCameraController               followCamera;
    
    /// <summary>
    /// True from LaunchGame until ReturnToTitle. Only then can OnApplicationPause open the pause
    /// menu.
    /// </summary>
    public bool                                 isGameActive            { get; private set; }
    
    /// <summary>
    /// Recorded when a boss is created. It decides whether destroying that boss starts an area
    /// transition, and it is reused when the boss is rebuilt after a revive.
    /// </summary>
    private bool                                bossTriggeredViaNaturalProgression;
    /// <summary>
    /// Set whenever a boss is destroyed. The second transition fade-out reads it once to report the
    /// defeat to GoalDatabase.
    /// </summary>
    private bool                                didDefeatBoss;
    /// <summary>
    /// Reset to zero when a boss is created and grown in Update while that boss exists.
    /// </summary>
    private float                               bossTimeElapsed;
    
    /// <summary>
    /// The number of DJ-mode continues allowed per round. LaunchGame resets continuesUsed.
    /// </summary>
    public int                                  maxContinues            = 1;
	private int                                 continuesUsed;

    private BossDatabase.Type[]                 defaultBossOrdering;
    private BossDatabase.Type[]                 currentBossOrdering    = null;
    /// <summary>
    /// Counts defeated bosses in the round. It picks the ordering slot modulo the ordering length
    /// and, clamped to 0–2, the difficulty of a natural boss.
    /// </summary>
    private int                                 currentBossIndex        = 0;
        
    /// <summary>
    /// A one-shot override: the next OnTriggerBoss uses forcedBossType whatever the trigger kind,
    /// then clears the flag.
    /// </summary>
    private bool                                doForceOverwriteBoss    = false;
    private BossDatabase.Type                   forcedBossType;

    [Header("Transition Cutscene")]
    private GameObject                          cutsceneNode;
    /// <summary>
    /// Saved before the cutscene changes the player's layer and restored after it.
    /// </summary>
    private int                                 playerLayerBeforeCutscene;
    /// <summary>
    /// Set when a transition starts, or by SkipToBoss, and used to build the next area's track.
    /// </summary>
    private int                                 trackDifficultyAfterCutscene;
    /// <summary>
    /// Stops a second area transition from starting while one is running, and is cleared when the
    /// final fade-in completes.
    /// </summary>
    private bool                                isPlayingCutscene;


    //-----------------------------------------------------------------------------------

    private void Awake()
    {
        // Defaults are set before the mute flags are read.
        PlayerSaveData.InitialiseDefaultSaveData();

        AudioController.SetCategoryVolume("Music", PlayerSaveData.IsMusicMuted()? 0.0f : 1.0f);
        // SFX, VO and Pickups all follow the SFX mute setting. Music follows its own.
        AudioController.SetCategoryVolume("SFX", PlayerSaveData.IsSFXMuted()? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("VO", PlayerSaveData.IsSFXMuted()? 0.0f : 1.0f);
        AudioController.SetCategoryVolume("Pickups", PlayerSaveData.IsSFXMuted()? 0.0f : 1.0f);

        // Any language other than English silences voice-over whatever the mute setting.
        if(LocManager.Instance.CurrentLanguage != LocManager.Languages.English)
            AudioController.SetCategoryVolume("VO", 0.0f);
        
        //initialise player
        {
            GameObject playerInstance = UnityEngine.Object.Instantiate(playerPrefab);
            this.player = playerInstance.GetComponent<Player>();
        }

        //initialise track
        {
            GameObject trackInstance = GameObject.Instantiate(trackPrefab);
            this.track = trackInstance.GetComponent<Track>();
        }

        //configure hierarchy
        player.transform.SetParent (this.transform, false);
        // worldPositionStays is false, so the instantiated prefabs keep their local transforms
        // under this object.
        track.transform.SetParent (this.transform, false);

        //trigger player lifecycle
        player.OnCreation(this);

        //disable everything for title screen
		Track.timeScale = 0.0f;
		// Track time stays frozen until LaunchGame sets it back to 1.
		this.isGameActive = false;
		
		GetComponentInChildren<FollowCameraController>().player = this.player;

        // Six entries, with MrFreeze both first and last. The length sizes currentBossOrdering.
        defaultBossOrdering = new BossDatabase.Type[] {
            BossDatabase.Type.MrFreeze,
            BossDatabase.Type.PoisonIvy,
            BossDatabase.Type.Penguin,
            BossDatabase.Type.Joker,
            BossDatabase.Type.HarleyQuinn,
            BossDatabase.Type.MrFreeze,
        };
        // Allocated once. InitialiseBossOrder overwrites it in place at each launch.
        currentBossOrdering = new BossDatabase.Type[defaultBossOrdering.Length];
    }

    //-----------------------------------------------------------------------------------

    private void Update()
    {
        // Time is counted only while a boss exists, so it covers one boss from creation to
        // destruction.
        if (currentBoss != null)
            bossTimeElapsed += Track.deltaTime;
    }
        
    //-----------------------------------------------------------------------------------

    public void OnApplicationPause(bool pauseGame)
    {
        // Pauses only during an active round, and not when the pause menu is already open or the
        // tutorial power-up is running. A resume does nothing here, because play continues through
        // the pause menu.
        if(isGameActive)
        {
            if(pauseGame)
            {
                if(pauseMenu.gameObject.activeSelf)
                    return;

                if(player.IsUsingPowerUp(PowerUpType.Tutorial))
                    return;
                
                this.OnPause();
            }
        }
    }

    //-----------------------------------------------------------------------------------
    
    public void LaunchGame()
    {        
        djModeBackground            = UI3DBackgrounds.InitialiseDJMode();
        cutsceneNode                = UI3DBackgrounds.InitialiseCutscene();
        // Hidden until an area transition's first fade-out shows it.
        cutsceneNode.SetActive(false);

        GoalDatabase.BeginRound();
        
        MonoSingleton<VOHandler>.inst.VOStartGame(CharacterDatabase.GetCharacterData(PlayerSaveData.CurrentCharacter()));
        
        // Death and ReturnToTitle deactivate this object, so a new round turns it back on.
        gameObject.SetActive (true);

        // Clears any boss left from an earlier round without starting an area transition, before
        // the boss order and index are reset.
        OnBossDestroyed(false);
        InitialiseBossOrder();
        
        // Difficulty 0 is used only until the tutorial has been displayed. The same test tells the
        // player to initialise for the tutorial.
        int firstDifficulty = !PlayerSaveData.HasTutorialBeenDisplayed()? 0 : 1;

        // A round left during an area-transition cutscene gets its player, track and camera back.
        player.transform.SetParent(this.transform, false);
        track.gameObject.SetActive(true);
        followCamera.gameObject.SetActive(true);
        player.Initialise(firstDifficulty == 0);
        // The environment order comes first, then track setup and creation. InitialiseEnvironment
        // runs last because it reads the track's current area.
        track.InitialiseEnvironmentOrder();
        track.Initialise (player, firstDifficulty);
        track.CreateTrack (true);
        hud.Launch(player);
        InitialiseEnvironment();
        
        Track.timeScale = 1.0f;
        // Restarting from the pause menu also comes through here, so these per-round flags are
        // reset every time.
        this.continuesUsed = 0;
        this.doForceOverwriteBoss = false;
        this.isPlayingCutscene = false;
        this.isGameActive = true;
        PlayerSaveData.SetHeadstartActive(false);
    }

    //-----------------------------------------------------------------------------------

    private void ReturnToTitle()
    {        
        // The player may stand in the cutscene node, which is destroyed here.
        player.transform.SetParent(this.transform, false);
        UI3DBackgrounds.DestroyCutscene();
        // Both 3D backgrounds are destroyed before unused assets are unloaded.
        UI3DBackgrounds.DestroyDJ();

        UnityUtil.UnloadUnusedAssets();

        player.StopAllPowerUps();
        titleScreen.ReturnFromGame();

        // Deactivating this object stops Update. Clearing isGameActive stops OnApplicationPause
        // from opening the pause menu.
        gameObject.SetActive (false);
        hud.gameObject.SetActive (false);
        isGameActive = false;
    }

    //-----------------------------------------------------------------------------------

    public void BeginPlayerDeathSequence()
    {
        Debug.Log("begin player death sequence");        
        // Only hides the HUD. EndPlayerDeathSequence continues the flow.
        hud.Exit();   
    }

    //-----------------------------------------------------------------------------------

    public void EndPlayerDeathSequence()
    {        
        Debug.Log("end player death sequence");        
        // The fade's completion callback decides between a continue and the end-of-round screen.
        FullScreenFadeOut.Show(OnPlayerKilledFadeOutComplete);
    }

    //-----------------------------------------------------------------------------------

    public void OnPlayerKilledFadeOutComplete()
    {        
        Debug.Log("death fade out complete");        
        FullScreenFadeOut.Hide(null);
        
		// With maxContinues at 1, the first death launches DJ mode with 0 continues used and then
		// counts it. A second death fails 1 < 1 and goes straight to the end-of-round screen.
		if (continuesUsed < maxContinues)
		{
            // Saved here and put back by RestoreEnvironmentParameters after a successful DJ mode.
            EnvironmentDatabase.CacheInterfaceEnvironmentParameters();
            djMode.Launch(OnDJModeComplete, djModeBackground, continuesUsed);
			continuesUsed++;

            if( currentBoss != null )
                currentBoss.GetComponent<BossInterface>().ToggleDJMode(true);
		}
		else
		{
            OnDJModeComplete(false);
		}

        // Turned off in both branches. A revive or a new launch turns it back on.
        gameObject.SetActive (false);
    }

    //-----------------------------------------------------------------------------------

    public void OnEORRestart()
    {		
        this.ReturnToTitle();
        // Goes back through the title screen and straight on to costume selection.
        titleScreen.LaunchCostumeSelectFadeComplete();
    }
			    
    //-----------------------------------------------------------------------------------

    public void OnEORQuit()
    {
        this.ReturnToTitle();
    }

    //-----------------------------------------------------------------------------------

    public void OnDJModeComplete(bool result)
	{	
		if (result)
		{
		    // Success fades out and revives in OnDJModeSuccessFadeOutComplete. Failure shows the
		    // end-of-round screen with the restart and quit callbacks.
		    FullScreenFadeOut.Show(OnDJModeSuccessFadeOutComplete);
		}
		else
		{
            eor.Launch(player, OnEORRestart, OnEORQuit);
		}
	}

    //-----------------------------------------------------------------------------------

    private void OnDJModeSuccessFadeOutComplete()
    {
        EnvironmentDatabase.RestoreEnvironmentParameters();
        HUDGrapplePoint.Reset();

        player.Revive();
		hud.Revive(player);

		gameObject.SetActive (true);
		hud.gameObject.SetActive (true);

        // After a revive, the active boss is rebuilt as the same type, triggered the same way; a
        // naturally progressed one keeps the difficulty of the current index.
        if( this.currentBoss != null )
        {
            currentBoss.GetComponent<BossInterface>().OnDestruction();
            GameObject.Destroy(currentBoss);
            // currentBoss must be null before OnTriggerBoss, which returns early while a boss
            // exists.
            currentBoss = null;

            this.doForceOverwriteBoss = true;
            this.forcedBossType = this.currentBossType;
            OnTriggerBoss(this.currentBossType, this.bossTriggeredViaNaturalProgression);
        }

        // Reported after the boss has been rebuilt, just before the fade back in.
        GoalDatabase.CompleteDJMode();
        FullScreenFadeOut.Hide(null);
    }

    //-----------------------------------------------------------------------------------

	public void OnTriggerBoss(BossDatabase.Type type, bool viaNaturalProgression, int forceDifficulty = 0)
	{
        //early out conditions
        if(currentBoss != null)
            return;
        
        // No boss may start while the player is in the area-transition power-up.
        if(player.IsUsingPowerUp(PowerUpType.AreaTransition))
            return;

        // A boss index of 0 gives difficulty 0, 1 gives 1, and 4 gives 2.
        int difficulty = Mathf.Clamp(currentBossIndex, 0, 2);

        //if naturally triggered, setup next boss in order
        if ( viaNaturalProgression )
        {
            // A natural trigger ignores the type passed in. With an index of 7 and an ordering of
            // 6, it uses slot 1.
            type = currentBossOrdering[currentBossIndex % currentBossOrdering.Length];
        }
        else //triggered from the player, override difficulty
        {
            // A player trigger keeps the given type and uses forceDifficulty, which defaults to 0.
            difficulty = forceDifficulty;   
        }  
        
        if(doForceOverwriteBoss)
        {
            // Applied after either branch, so it replaces only the type and not the difficulty,
            // and it is cleared even when creation fails.
            type = forcedBossType;
            doForceOverwriteBoss = false;
        }

        //create boss
        currentBoss = BossDatabase.CreateBoss(type);

        //notify hud
		if (currentBoss != null)
		{
            currentBoss.GetComponent<BossInterface>().OnCreation(this, difficulty);
            
			currentBossType = type;
            // The type and trigger kind are kept so a revive can rebuild the same boss. The timer
            // restarts for the goal report.
            bossTriggeredViaNaturalProgression = viaNaturalProgression;
            bossTimeElapsed = 0.0f;

            // Vehicle activation stays off until OnBossDestroyed turns it back on.
            player.DisableVehicleActivation();
			hud.TriggerBoss(BossDatabase.GetBoss(type));
		}
	}

    //-----------------------------------------------------------------------------------

    public void OnBossDefeated()
    {
        hud.OnBossDefeated();

        // Checks the ordering slot at the current index, not currentBossType, before the save
        // switches to a random boss order.
        if(currentBossOrdering[currentBossIndex % currentBossOrdering.Length] == BossDatabase.Type.HarleyQuinn)
            PlayerSaveData.SetRandomBossOrder();

        // Moves natural progression to the next slot and raises the next natural boss's
        // difficulty, up to 2.
        currentBossIndex++;
    }
        
    //-----------------------------------------------------------------------------------

    public void OnBossDestroyed(bool displayInUI)
    {
        if (currentBoss != null)
        {
            BossInterface bossInterface = currentBoss.GetComponent<BossInterface>();

			// Only a naturally progressed boss destroyed with UI display starts the next area. It
			// starts before the boss object is destroyed.
			if (displayInUI && bossTriggeredViaNaturalProgression)
            {
				OnAreaTransitionTriggered();
            }

            bossInterface.OnDestruction();
			GameObject.Destroy(currentBoss);
			currentBoss = null;
            
            // Set on every destruction, including the silent one at launch.
            didDefeatBoss = true;
            player.EnableVehicleActivation();
        }
    }

    //-----------------------------------------------------------------------------------

    public void InitialiseBossOrder()
    {
        if(PlayerSaveData.UseDefaultBossOrder())
        {
            for(int i = 0; i < defaultBossOrdering.Length; i++)
            {
                currentBossOrdering[i] = defaultBossOrdering[i];
            }
        }
        else
        {
            // Both shuffles cover every boss type, one index per type.
            int numBosses = Enum.GetValues(typeof(BossDatabase.Type)).Length;
            int[] firstShuffle = Permutations.GenerateRandom(numBosses);
            int[] secondShuffle = Permutations.GenerateRandom(numBosses);

            // Reshuffles until the second run does not open with the boss that closed the first,
            // so no boss repeats across the join.
            while ( secondShuffle[0] == firstShuffle[firstShuffle.Length - 1] )
            {
                secondShuffle = Permutations.GenerateRandom(numBosses);
            }

            // The two shuffles are laid end to end and truncated to the ordering length. For
            // example, with 5 types and length 6, this gives firstShuffle[0..4] then
            // secondShuffle[0].
            for(int i = 0, j = numBosses; i < numBosses; i++, j++)
            {
                if(i < currentBossOrdering.Length)
                    currentBossOrdering[i]      = (BossDatabase.Type)firstShuffle[i];
                
                if(j < currentBossOrdering.Length)
                    currentBossOrdering[j]      = (BossDatabase.Type)secondShuffle[i];
            }
        }

        // Every new order restarts at slot 0, which also resets natural boss difficulty to 0.
        currentBossIndex = 0;
    }
    
    //-----------------------------------------------------------------------------------

    public void OnPause()
    {
        // During the tutorial power-up the menu opens but nothing is frozen. OnPauseResume applies
        // the same check, so it does not unfreeze what was never frozen.
        if(!player.IsUsingPowerUp(PowerUpType.Tutorial))
            PauseObjects(true);

        pauseMenu.Launch(OnPauseRestart, OnPauseResume, OnPauseHome);
    }

    //-----------------------------------------------------------------------------------

    public void OnPauseRestart()
    {        
        // Unfreezes before LaunchGame, which sets track time to 1 anyway.
        PauseObjects(false);
        LaunchGame();        
    }

    //-----------------------------------------------------------------------------------

    public void OnPauseResume()
    {        
        if(!player.IsUsingPowerUp(PowerUpType.Tutorial))
            PauseObjects(false);
    }

    //-----------------------------------------------------------------------------------

    public void OnPauseHome()
    {
        FullScreenFadeOut.Show(PauseToHomeFadeComplete);
    }

    //-----------------------------------------------------------------------------------

    private void PauseToHomeFadeComplete()
    {
        // Unfreezes the player, boss and track objects before they are handed back to the title
        // screen.
        PauseObjects(false);
        ReturnToTitle();
        FullScreenFadeOut.Hide(null);
    }

    //-----------------------------------------------------------------------------------

    public void PauseObjects(bool pause)
    {
        // Track time is global, so this freezes or resumes everything driven by Track.timeScale at
        // once.
        Track.timeScale = pause ? 0.0f : 1.0f;
        player.OnPause(pause);

        if (currentBoss != null)
        {
            currentBoss.GetComponent<BossInterface>().OnPause(pause);
        }

        foreach (TrackPiece piece in track.trackPieces)
        {
            foreach (TrackObject trackObject in piece.chunk.trackObjects)
            {
                // Entries can be null, so they are skipped.
                if (trackObject != null)
                {
                    trackObject.OnPause(pause);
                }
            }
        }
    }

    //-----------------------------------------------------------------------------------
    
    public void OnAreaTransitionTriggered()
    {
        if(isPlayingCutscene)
            return;
        
        // The power-up also blocks new bosses in OnTriggerBoss until it ends.
        player.StartPowerUp(PowerUpType.AreaTransition);
        hud.gameObject.SetActive(false);
		AudioController.Play ("Transition");

        isPlayingCutscene = true;
        // The next area starts one difficulty step above the current one, unless SkipToBoss
        // replaces the value.
        trackDifficultyAfterCutscene = track.currentDifficultyIndex + 1;
    }

    //-----------------------------------------------------------------------------------

    public void OnAreaTransitionFirstFadeOutCompleted()
    {        
        // adjust cutscene node, reconfigure player hierarchy
        cutsceneNode.SetActive(true);
        // The track and follow camera are off while the player is shown in the cutscene node.
        track.gameObject.SetActive(false);
        followCamera.gameObject.SetActive(false);
        
        player.GetComponent<PowerUpAreaTransition>().OnFirstFadeOutCompleted();
        // Saved before the layer change below, and restored in the second fade-out.
        playerLayerBeforeCutscene                   = player.gameObject.layer;
        player.transform.SetParent(cutsceneNode.transform, false);
        
        // change player's layer
        UnityUtil.SetLayerRecursive(player.gameObject, 9);
        FullScreenFadeOut.Hide(null);
    }

    //-----------------------------------------------------------------------------------

    public void OnAreaTransitionSecondFadeOutCompleted()
    {
        // replace node and track hierarchy
        cutsceneNode.SetActive(false);
        followCamera.gameObject.SetActive(true);
        player.GetComponent<PowerUpAreaTransition>().OnSecondFadeOutCompleted();
        // Back under this object, as in Awake and LaunchGame.
        player.transform.SetParent(this.transform, false);
        
		// change player's layer back
        UnityUtil.SetLayerRecursive(player.gameObject, playerLayerBeforeCutscene);        

        // pre-configure track
        track.gameObject.SetActive(true);
        // The area index moves on before the track is rebuilt, so Initialise, CreateTrack and
        // InitialiseEnvironment all use the next area.
        track.IncrementAreaIndex();

        
		track.Initialise(player, trackDifficultyAfterCutscene);
		track.CreateTrack(false);

		//reset hud
		hud.Revive(player);
		
		//change environment
        InitialiseEnvironment();

        //re-start the game        
        FullScreenFadeOut.Hide(OnAreaTransitionSecondFadeInComplete);

        if(didDefeatBoss)
        {
            // Reported once per defeated boss, with the time measured by Update.
            GoalDatabase.BossDefeated(currentBossType, bossTimeElapsed, 0);
            didDefeatBoss = false;
        }
    }

    //-----------------------------------------------------------------------------------

    private void OnAreaTransitionSecondFadeInComplete()
    {
        hud.gameObject.SetActive(true);
        isPlayingCutscene = false;
    }

    //-----------------------------------------------------------------------------------

    public void SkipToBoss(BossDatabase.Type bossType)
    {
        OnAreaTransitionTriggered();

        // Uses the index of the first parsed entry whose folderName is "BatCave_Boss". If there is
        // none, the current difficulty plus one set by OnAreaTransitionTriggered stays.
        for(int i = 0; i < track.db.parsedData.Count; i++)
        {
            if(track.db.parsedData[i].folderName == "BatCave_Boss")
            {
                trackDifficultyAfterCutscene = i;
                break;
            }
        }

        // The chosen type replaces whatever the next OnTriggerBoss would pick. These lines run
        // even when a transition is already playing.
        this.doForceOverwriteBoss = true;
        this.forcedBossType = bossType;
    }
    
    //-----------------------------------------------------------------------------------

	private void InitialiseEnvironment()
	{
		// Batcave and Arkham share the Batcave environment, and Gotham and Rooftops share Gotham.
		// Any other area triggers nothing.
		switch (track.CurrentArea())
		{			
			case TrackArea.Batcave:
			case TrackArea.Arkham:
			{
				EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.Batcave, true);
				break;
			}

			case TrackArea.Gotham:
			case TrackArea.Rooftops:
			{
				EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.Gotham, true);
				break;
			}
		}
	}
	
    //-----------------------------------------------------------------------------------

	public void OnGUI()	
	{
		// Shows the current kit's chunk name at the top left only when the flag is on and the
		// player has a kit.
		if (debugChunkName && player.currentKit != null)
		{
			GUI.contentColor = Color.white;
			GUI.Label (new Rect (20.0f, 20.0f, 400.0f, 400.0f), player.currentKit.chunk.name);
		}	
	}
}
