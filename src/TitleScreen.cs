/*
 * Controls the title menu and is the hub other menus return to. Most Launch methods fade out,
 * instantiate a subscreen prefab by name, hide this screen, pass the subscreen a reference back,
 * then lift the fade. Subscreens come back through ReturnFromSubscreen or ReturnFromUIScreen,
 * which restore coins, environment, badges and the intro animation. Starting the game first
 * destroys any subscreen and begins unloading unused assets; Update waits for that operation
 * before switching music and starting the runner. On other frames Update polls for a new featured
 * video.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TitleScreen : MonoBehaviour {
	[Header("UI")]
	public DJMode djMode;
	public SettingsMenu settingsMenu;
	public GameObject usText;
	public GameObject legoMovieGameButton;
	/// <summary>
	/// Only one subscreen is tracked; each InitialiseSubscreen replaces it, and ReturnFromSubscreen
	/// destroys it.
	/// </summary>
	private GameObject subscreenInstance;
	[Header("UI Prefabs")]
	public string builderPrefabName;
	public string characterBioPrefabName;
	public string costumeSelectPrefabName;
	public string movieMenuPrefabName;
	public string legoPromoPrefabName;
	public string toyViewerPrefabName;
	[Header("Game")]
	public GameEndlessRunner gameEndlessRunner;
	[Header("Push Notifications")]
	public GameObject pushNotificationIcon_Builder;
	public GameObject pushNotificationIcon_Store;
	[Header("Featured Video")]
	public Animator featuredVideoAnimator;
	public GameObject featuredVideoButton;
	public Text featuredVideoHeader;
	public Text featuredVideoBody;
	public Image featuredVideoThumbnail;
	private VideoData featuredVideo;
	public Camera rotatingCamera;
	/// <summary>
	/// Set by LaunchGame and polled in Update; the flag is checked first, so the operation is read
	/// only while one is pending.
	/// </summary>
	private AsyncOperation unloadingUnusedAssetsOperation;
	private bool waitingOnUnloadAssetsOperation = false;

	private void Start() 
	{
		EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.UI_TitleScreen, true);
        AudioController.Play("LBM_Music_MainMenu");
        AudioController.StopCategory("Pickups", 0f);
		AudioController.StopCategory("SFX", 0f);
		MonoSingleton<VOHandler>.inst.VOTitleScreem();
		gameEndlessRunner.gameObject.SetActive(false);
		UpdatePushNotificationIcons();
		UpdateFeaturedVideo();
	}

	void Update()
	{
		// When the unload finishes, a GC pass runs and the game launches; both fields are reset,
		// so this happens once per LaunchGame.
		if (waitingOnUnloadAssetsOperation && unloadingUnusedAssetsOperation.isDone)
		{
			System.GC.Collect();
			LaunchGameAssetUnloadComplete();
			unloadingUnusedAssetsOperation = null;
			waitingOnUnloadAssetsOperation = false;
		}
		else
		{
			// The featured video is checked only on frames where the game-launch handoff does not
			// run.
			UpdateFeaturedVideo();
		}
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
		{
			LegoBatmanUI.ShowPopupYesNo();
		}
		CharacterDatabase.ParseURLDatabaseContents ();
		// Set every frame from the age setting, so a change made in settings shows without
		// reopening the screen.
		legoMovieGameButton.SetActive(PlayerSaveData.IsOverAge());
	}
	
	public void LaunchCostumeSelect()
	{
		AudioController.Play("UI_SelectItem");
		FullScreenFadeOut.Show(LaunchCostumeSelectFadeComplete);
	}

	public void LaunchCostumeSelectFadeComplete()
	{
		InitialiseSubscreen(costumeSelectPrefabName);
		AudioController.Play("UI_CharSelect_In");
		// InitialiseSubscreen must run first so subscreenInstance holds the new screen.
		subscreenInstance.GetComponent<CostumeSelect>().Launch(this);
		FullScreenFadeOut.Hide(null);
	}

	public void LaunchToyViewer()
	{
		FullScreenFadeOut.Show(LaunchToyViewerFadeComplete);
		AudioController.Play("UI_Select");
	}

	private void LaunchToyViewerFadeComplete()
	{
		InitialiseSubscreen(toyViewerPrefabName);
		subscreenInstance.GetComponent<ToyViewer>().Launch(this);
		AudioController.Play("UI_PanelIn");
		FullScreenFadeOut.Hide(null);
	}

	public void LaunchGame()
	{
		// Destroys any open subscreen and restores this screen before starting the async unload.
		ReturnFromSubscreen();
		unloadingUnusedAssetsOperation = Resources.UnloadUnusedAssets();
		waitingOnUnloadAssetsOperation = true;
	}

	public void LaunchGameAssetUnloadComplete()
	{
        AudioController.Play("LBM_Music_InGame");
        AudioController.Stop("LBM_Music_MainMenu");
		// Game start path: the runner launches, then this screen and the rotating camera are
		// disabled, and the fade is lifted last.
		ReturnFromSubscreen();
		CoinDisplay.Hide();
		gameEndlessRunner.LaunchGame();
		gameObject.SetActive(false);
		rotatingCamera.gameObject.SetActive(false);
		FullScreenFadeOut.Hide(null);
	}

	public void LaunchSettings()
	{
		CoinDisplay.Hide();
		settingsMenu.Launch();
		gameObject.SetActive(false);
		AudioController.Play("UI_Select");
	}

	public void LaunchStore()
	{
		CoinDisplay.Hide();
		AudioController.Play("UI_Select");
		// The store gets this GameObject so its back button can call ReturnFromUIScreen here.
		LegoBatmanUI.LaunchStore(StoreScreen.PreviousScreen.Title, gameObject);
	}

	/// <summary>
	/// Hides this screen before adding the subscreen; callers read subscreenInstance right after
	/// this returns.
	/// </summary>
	private void InitialiseSubscreen(string subscreenPrefabName)
	{
		CoinDisplay.Hide();
		gameObject.SetActive(false);
		subscreenInstance = LegoBatmanUI.AddScreen(subscreenPrefabName);
	}

	public void ReturnFromSubscreen()
	{
		if (subscreenInstance != null)
		{
			Destroy(subscreenInstance);
			subscreenInstance = null;
		}
		ReturnFromUIScreen();
	}

	public void ReturnFromUIScreen()
	{
		// Clearing featuredVideo makes the next UpdateFeaturedVideo treat the featured entry as
		// new and replay its animation.
		ResetFeaturedVideo();
		CoinDisplay.Show();
		EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.UI_TitleScreen, true);
		UpdatePushNotificationIcons();
		gameObject.SetActive(true);
		// Restarts the intro idle state from time 0.
		gameObject.GetComponent<Animator>().Play("In_Idle", 0, 0f);
    }

	public void ReturnFromGame()
    {
		ResetFeaturedVideo();
		AudioController.Play("LBM_Music_MainMenu");
        AudioController.Stop("LBM_Music_InGame");
		CoinDisplay.Show();
		EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.UI_TitleScreen, true);
        UpdatePushNotificationIcons();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens without a fade, unlike the other subscreens.
	/// </summary>
	public void LegoMovieExperienceButtonPressed()
	{
		InitialiseSubscreen(legoPromoPrefabName);
		subscreenInstance.GetComponent<LegoMovieGamePromo>().Launch(this);
		AudioController.Play("UI_Select");
	}

	public void LaunchBuilder()
	{
		FullScreenFadeOut.Show(LaunchBuilderFadeComplete);
		AudioController.Play("UI_Select");
	}

	private void LaunchBuilderFadeComplete()
	{
		InitialiseSubscreen(builderPrefabName);
		subscreenInstance.GetComponent<Builder>().Launch(this);
		FullScreenFadeOut.Hide(null);
	}

	public void LaunchMovieMenu()
	{
		FullScreenFadeOut.Show(LaunchMovieFadeComplete);
		AudioController.Play("UI_Select");
	}

	private void LaunchMovieFadeComplete()
	{
		InitialiseSubscreen(movieMenuPrefabName);
		subscreenInstance.GetComponent<MovieMenu>().Launch(this);
		FullScreenFadeOut.Hide(null);
		AudioController.Play("UI_PanelIn");
	}

	private void UpdatePushNotificationIcons()
	{
		pushNotificationIcon_Builder.SetActive(PlayerSaveData.ShowPushNotification_TitleScreen_Builder());
		pushNotificationIcon_Store.SetActive(PlayerSaveData.ShowPushNotification_TitleScreen_Store());
	}

	public void OnFeaturedButtonPressed()
	{
		VideoDatabase.PlayVideo(featuredVideo, VideoPlaybackComplete);
		AudioController.Play("UI_Select");
		TORVONO.FlurryAnalytics.Instance.LogEvent("LBM_MenuSection_FeaturedVideo");
	}

	/// <summary>
	/// The Finished trigger fires only on the first full watch.
	/// </summary>
	private void VideoPlaybackComplete(bool firstWatch)
	{
		if (firstWatch)
		{
			featuredVideoAnimator.SetTrigger("Finished");
		}
	}

	private void ResetFeaturedVideo()
	{
		featuredVideo = null;
		featuredVideoButton.SetActive(false);
	}

	public void UpdateFeaturedVideo()
	{
		VideoData newFeaturedData = VideoDatabase.GetFeaturedVideo();
		// Compares references, so the panel is redrawn only when the featured entry changes.
		if (newFeaturedData != featuredVideo)
		{
			// Without streaming permission and under the age check, this returns before the button
			// visibility below is set, so the panel keeps its previous state.
			if (!PlayerSaveData.CanStreamVideos() && !PlayerSaveData.IsOverAge())
			{
				return;
			}
			featuredVideo = newFeaturedData;
			if (featuredVideo != null)
			{
				featuredVideoHeader.text = featuredVideo.Header();
				featuredVideoBody.text = LocManager.Translate(featuredVideo.description, LocManager.Category.Videos);
				featuredVideoThumbnail.sprite = featuredVideo.thumbSprite;
				string state = PlayerSaveData.HasWatchedVideo(featuredVideo) ? "Watched" : "Unwatched";
				StartCoroutine(PlayFeaturedVideoAnimation(state));
			}
		}
		// The button shows only with a reachable network and a featured entry; this is checked on
		// every call.
		bool hasInternetConnection = Application.internetReachability != NetworkReachability.NotReachable;
		featuredVideoButton.SetActive(hasInternetConnection && featuredVideo != null);
	}

	private IEnumerator PlayFeaturedVideoAnimation(string animationName)
	{
		// The trigger is set at the end of the frame, after this frame's updates.
		yield return new WaitForEndOfFrame();
		featuredVideoAnimator.SetTrigger(animationName);
	}

	public void OnLanguageChanged()
	{
		AudioController.Play("UI_Select");
		// Dropping the reference makes the next Update redraw the panel text in the new language.
		featuredVideo = null;
	}
}
