/*
 * Drives the movie section of the title menu: it launches subscreens for character biographies and
 * videos, opens web views for the minifig and ticket links, and logs analytics events along the
 * way. Subscreens are created through the UI root's AddScreen and handed this menu while this menu
 * hides itself; ReturnFromSubscreen destroys the one subscreen it holds and shows the menu again.
 * Video access first asks the player for streaming permission when it hasn't been granted, and the
 * switch to the video subscreen happens behind a full-screen fade.
 */
using UnityEngine;
using UnityEngine.UI;
using TORVONO;

public class MovieMenu : MonoBehaviour
{
    public GameObject biographyPrefab;
    public GameObject videoMenuPrefab;
    /// <summary>
    /// Only one subscreen is tracked at a time; launching another replaces the reference.
    /// </summary>
    GameObject subscreenInstance;
    TitleScreen titleScreen;

    [Header("Tickets")]
    public GameObject ticketsButtonAvailable;
    public GameObject ticketsButtonHidden;

    [Header("Video Button")]
    public CanvasGroup videoButtonCanvasGroup;
    public Button videoButtonButton;

	[Header("Popups")]
	public GameObject popupMinifig;
	public GameObject popupTickets;
    public GameObject popupMovies;

    [Header("URLS")]
    public WebViewOpener minifigWebViewOpener;
    public WebViewOpener ticketsWebViewOpener;

    void Update()
    {
        // Rechecked every frame, so the video button dims to 30% opacity and stops responding
        // whenever the network drops or the video database is not yet initialised.
        bool videoButtonEnabled = (Application.internetReachability != NetworkReachability.NotReachable) && VideoDatabase.IsInitialised();
        videoButtonCanvasGroup.alpha = videoButtonEnabled ? 1.0f : 0.3f;
        videoButtonButton.interactable = videoButtonEnabled;

        // The Android back key acts like the on-screen back button.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButtonPressed();
        }
    }

    public void Launch(TitleScreen titleScreen)
    {
        this.titleScreen = titleScreen;
        gameObject.SetActive(true);
        MonoSingleton<VOHandler>.inst.MoreBatman();
        AudioController.Play("UI_PanelIn");
        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_MenuSection_Movie");
    }

    public void LaunchCharacterBiographyScreen()
    {
        subscreenInstance = LegoBatmanUI.AddScreen(biographyPrefab);
        subscreenInstance.GetComponent<CharacterBiographyScreen>().Launch(null, this);
        gameObject.SetActive(false);
        AudioController.Play("UI_Select");
        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_MenuSection_CharacterBio");

    }

    public void LaunchVideoMenu()
    {
        ShowMoviesPopup();
    }

    public void ReturnFromSubscreen()
	{
        Destroy(subscreenInstance);
        subscreenInstance = null;
		gameObject.SetActive(true);
        AudioController.Play("UI_PanelIn");
	}

	public void OnBackButtonPressed()
	{
        // Returning to the title is left to the fade's callback, so the swap happens while the
        // screen is covered.
        FullScreenFadeOut.Show(OnBackButtonFadeComplete);
        AudioController.Play("UI_Back");
    }

    public void OnBackButtonFadeComplete()
    {
        // The title screen is told first, then this menu hides, then the fade is lifted.
        titleScreen.ReturnFromSubscreen();
        gameObject.SetActive(false);
        FullScreenFadeOut.Hide(null);
    }

    void ShowMoviesPopup()
    {
        // Without saved permission the movies popup asks first; its OK handler stores permission
        // and continues to the same subscreen.
        if (!PlayerSaveData.CanStreamVideos())
        {
            popupMovies.SetActive(true);
        }
        else
        {
            ShowVideoSubscreen();
            TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_MenuSection_Videos");
        }
    }

    public void MoviesPopupOKPressed()
    {
        // Permission is saved before the subscreen opens, so later visits skip the popup.
        PlayerSaveData.AllowVideoStreaming(true);
        popupMovies.SetActive(false);
        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_MenuSection_Videos");
        ShowVideoSubscreen();
    }

    public void MoviesPopupCancelPressed()
    {
        popupMovies.SetActive(false);
    }

    void ShowVideoSubscreen()
    {
        FullScreenFadeOut.Show(ShowVideoSubscreenFadeComplete);
    }

    /// <summary>
    /// Runs once the screen is covered; the video menu receives this menu as the screen to return
    /// to.
    /// </summary>
    void ShowVideoSubscreenFadeComplete()
    {
        subscreenInstance = LegoBatmanUI.AddScreen(videoMenuPrefab);
        subscreenInstance.GetComponent<VideoMenu>().Launch(this);
        AudioController.Play("UI_Select");
        gameObject.SetActive(false);
        FullScreenFadeOut.Hide(null);
    }

    public void ShowTicketsPopup()
    {
        // The ticket button opens the web view straight away without showing the tickets popup.
        ticketsWebViewOpener.webViewUrlOpen();
        AudioController.Play("UI_Select");
    }

    public void TicketsPopupOKPressed()
    {
        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_Ticket_Press_Okay");
        popupTickets.SetActive(false);
        ticketsWebViewOpener.webViewUrlOpen();
    }
    public void TicketsPopupCancelPressed()
    {
        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_Ticket_Press_Cancel");
        popupTickets.SetActive(false);
    }

    public void ShowMinifigPopup()
    {
        minifigWebViewOpener.webViewUrlOpen();
        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_MenuSection_MiniFig");
        AudioController.Play("UI_Select");
    }

	public void MinifigPopupOKPressed()
	{
        PlayerPrefs.SetInt("minifig_popup", 0);
        popupMinifig.SetActive(false);
        TORVONO.SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEvent("LBM_MenuSection_MiniFig");
        minifigWebViewOpener.webViewUrlOpen();
	}

    public void MinifigPopupCancelPressed()
	{
		popupMinifig.SetActive(false);
	}
}
