/*
 * Holds the one UI root in a static field so other screens can reach its popups, cameras and store
 * through static calls, and keeps its child screens in order. Awake records which children come
 * after a marker child, and AddScreen slips each new screen in before those trailing children so
 * they stay on top. Opening the store is split across a fade: LaunchStore stores the previous
 * screen, and the fade's callback opens the store. Every static method dereferences the instance,
 * so they only work between this object's Awake and OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class LegoBatmanUI : MonoBehaviour
{
	private static LegoBatmanUI instance;

	// UI Screens
    public GameObject insertSubscreensAfter;
	/// <summary>
	/// Children that follow insertSubscreensAfter in sibling order when Awake runs; the marker
	/// itself is not included.
	/// </summary>
	List<GameObject> trailingScreens;

    [Header("Camera")]
    public Camera modelViewerRotatingCamera;
    public Camera modelViewerUICamera;
    public Camera uiCamera3D;

    [Header("Popups")]
	public PopupGeneric popupGeneric;
	public PopupGeneric popupYesNo;
	public PopupNeedCoins popupNeedCoins;
    public PopupNeedCoins popupInternet;
    public AgeGatePopup popupAgeGate;

    [Header("Store")]
	public StoreScreen store;
    StoreScreen.PreviousScreen launchStorePreviousScreenType;
    GameObject launchStorePreviousScreen;

    void Awake()
    {
        instance = this;
        bool start = false;
        trailingScreens = new List<GameObject>();
        // Example: children [A, Marker, P1, P2] give [P1, P2]. If the marker is not a direct
        // child, the list stays empty.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (start) trailingScreens.Add(transform.GetChild(i).gameObject);
            else if (transform.GetChild(i).gameObject == insertSubscreensAfter) start = true;
        }


        if (PlayerSaveData.ShowAgeGate())
        {
            popupAgeGate.Show();
        }
    }

	void OnDestroy()
	{
		instance = null;
	}

	public static void ShowPopupGeneric(string header, string body)
	{
		instance.popupGeneric.Show(header, body);
	}

	public static void ShowPopupYesNo()
	{
		instance.popupYesNo.ShowYesNo();
	}

	public static void ShowPopupNeedCoins()
	{
		instance.popupNeedCoins.Show();
	}

    public static void ShowPopupNeedInternet()
    {
        instance.popupInternet.Show();
    }

    public static Camera GetModelViewerRotatingCamera()
    {
        return instance.modelViewerRotatingCamera;
    }

    public static Camera GetModelViewerUICamera()
    {
        return instance.modelViewerUICamera;
    }

    /// <summary>
    /// Detaching the trailing screens and re-parenting them afterwards appends them after the new
    /// screen, so [A, Marker, P1, P2] plus X becomes [A, Marker, X, P1, P2], and later siblings
    /// draw over earlier ones in uGUI. Passing false keeps local position, rotation and scale
    /// rather than world ones.
    /// </summary>
    public static GameObject AddScreen(GameObject screenPrefab)
    {
        foreach (GameObject trailingScreen in instance.trailingScreens)
        {
            trailingScreen.transform.SetParent(null, false);
        }

        GameObject screenInstance = Instantiate(screenPrefab);
        screenInstance.transform.SetParent(instance.transform, false);

        foreach (GameObject trailingScreen in instance.trailingScreens)
        {
            trailingScreen.transform.SetParent(instance.transform, false);
        }

        return screenInstance;
    }

    public static GameObject AddScreen(string screenPrefabName)
    {
        // Loads from the Resources folder under "UI/"; a missing asset, or one that is not a
        // GameObject, comes back as null from the cast.
        return AddScreen(Resources.Load("UI/" + screenPrefabName) as GameObject);
    }

    public static void LaunchStore(StoreScreen.PreviousScreen prevType, GameObject prev)
	{
        instance.launchStorePreviousScreenType = prevType;
        instance.launchStorePreviousScreen = prev;
        // The previous screen and its type are kept in fields because the fade finishes later and
        // its callback takes no arguments.
        FullScreenFadeOut.Show(new FullScreenFadeOut.FadeOutCallback(instance.LaunchStoreFadeComplete));
	}

    void LaunchStoreFadeComplete()
    {
        // The store is launched before the previous screen is deactivated, and the fade is lifted
        // only after both.
        instance.store.Launch(launchStorePreviousScreenType, launchStorePreviousScreen);
        instance.launchStorePreviousScreen.SetActive(false);
        FullScreenFadeOut.Hide(null);
    }

    public static void EnableUICameras(bool enable)
    {
        instance.modelViewerUICamera.enabled = enable;
        instance.uiCamera3D.enabled = enable;
    }

    public static void OnAgeChanged()
    {
        // Passing true also collects components on inactive children, so screens that are hidden
        // right now are refreshed too.
        AgeGateButtonDisabler[] disablers = instance.gameObject.GetComponentsInChildren<AgeGateButtonDisabler>(true);
        foreach(AgeGateButtonDisabler disabler in disablers)
        {
            disabler.Refresh();
        }
    }
}
