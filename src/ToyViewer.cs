/*
 * Runs the toy viewer screen, where each carousel item describes a box prefab plus either a 3D
 * model prefab or one or two 2D sprites. Selecting an item creates its box and fills the labels.
 * Opening the box queues Resources.LoadAsync requests, and Update waits until all of them finish
 * before it creates the model or assigns the sprites and plays the open animations. An animation
 * event then reaches OnBoxOpenAnimationComplete, which places the model or shows the sprite panels
 * and clears the requests. The flags waitingOnBoxOpenAnimationEvent and
 * waitingOnUnloadAssetsOperation gate both Update and the Android back key.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using TORVONO;

public class ToyViewer : MonoBehaviour {

	private TitleScreen titleScreen;

	[Header("Animation")]
	public Animator boxAnimator;
	public Animator itemAnimator;

	[Header("Camera")]
	public Camera toyViewerCamera;
	public ModelViewerInputHandler rotatingCameraInput;

	[Header("Model")]
	public Animator modelInfoAnimator;
	public GameObject modelHolder;
	public GameObject boxHolder;

    [Header("Model2D")]
    public GameObject model2DSingleImageParentNode;
    public Image model2DSingleImageSpriteHolder;
    public GameObject model2DDoubleImageParentNode;
    public Image model2DDoubleImageSpriteHolderA;
    public Image model2DDoubleImageSpriteHolderB;
    /// <summary>
    /// True while sprite holder A is the visible one of the double-image pair;
    /// ToggleModel2DDoubleImage flips it.
    /// </summary>
    private bool model2DIsShowingImageA;
    public GameObject model2DToggleButton;

	[Header("More Info Popup")]
	public Text moreInfoHeader;
	public Image moreInfoSprite;

	[Header("Video Button")]
	public GameObject videoButton;
	public Text videoButtonHeader;
	public Text videoButtonBody;
	public Image videoButtonImage;
	private VideoData videoData;

	[Header("Text")]
	public Text boxName;
	public Text boxUniverse;
	public Text boxType;
	public Text modelName;
	public Text modelSkuName;
	public Text modelSkuNumber;
    public Text modelSkuNumber2;

    /// <summary>
    /// Filled in Awake from all children, including inactive ones; Launch selects index 0 first, so
    /// the array must not be empty.
    /// </summary>
    private ToyViewerCarouselItem[] carouselItems;
	private ToyViewerCarouselItem currentCarouselItem;

    /// <summary>
    /// Set once the open animations start and cleared by OnBoxOpenAnimationComplete or
    /// StartAssetLoad. While it is true, Update does not spawn again and the Android back key is
    /// ignored.
    /// </summary>
    private bool waitingOnBoxOpenAnimationEvent;

    /// <summary>
    /// Pending loads for the current item: one request for a prefab or sprite A, and a second for
    /// sprite B. Update reads index 0 and then index 1, and OnBoxOpenAnimationComplete clears the
    /// list.
    /// </summary>
    private List<ResourceRequest> asyncResourceRequests = new List<ResourceRequest>();

	private GameObject modelInstance;

	/// <summary>
	/// Non-null from StartUnload until Update sees the operation done; StartBoxOpenAnimation
	/// refuses to start while it exists.
	/// </summary>
	private AsyncOperation unloadingUnusedAssetsOperation;
	private bool waitingOnUnloadAssetsOperation;

	[Header("Android Support")]
	public Animator androidAnimator0;
	public Animator androidAnimator1;

    /// <summary>
    /// Chooses what the Android back key does: close the opened box, or leave for the title screen.
    /// </summary>
    private bool hasBoxBeenOpened;
	public GameObject loadingText;
    /// <summary>
    /// When true, assets are unloaded as the box closes and loading starts directly on open. When
    /// false, opening first unloads, and Update starts the load once that unload finishes.
    /// </summary>
    public bool unloadPreviousAssetOnBoxClose = true;

	[Header("Age Gate")]
	public GameObject agePopUp;

	/// <summary>
	/// Gives each carousel item a back-reference and puts every item in its unselected state, so
	/// the first selection has no previous item to reset.
	/// </summary>
	public void Awake() {
		FlurryAnalytics.Instance.LogEvent("LBM_MenuSection_ToyViewer");
		carouselItems = GetComponentsInChildren<ToyViewerCarouselItem>(true);
		foreach(ToyViewerCarouselItem item in carouselItems) {
			item.viewer = this;
			item.activeNode.SetActive(false);
			item.inactiveNode.SetActive(true);
		}
	}

	public void Update() {
		// Spawns only once every request is done and no open animation is running. The branches
		// mirror those in StartAssetLoad, so the number of requests matches what each branch
		// reads.
		if (asyncResourceRequests.Count > 0 && IsAssetLoadComplete() && !waitingOnBoxOpenAnimationEvent) {
            if (!string.IsNullOrEmpty(currentCarouselItem.toyPrefabName))
            {
                modelInstance = (GameObject)Instantiate(asyncResourceRequests[0].asset);
                modelInstance.transform.SetParent(modelHolder.transform, false);
                AssetGPULoader.SnapshotObject(modelInstance);

                // Particle systems on the spawned model are removed, including those on inactive
                // children.
                ParticleSystem[] particleSystems = modelInstance.GetComponentsInChildren<ParticleSystem>(true);
                foreach (ParticleSystem ps in particleSystems)
                {
                    Destroy(ps);
                }
            }
            else if (!string.IsNullOrEmpty(currentCarouselItem.toySpriteNameB))
            {
                model2DDoubleImageSpriteHolderA.sprite = (Sprite)asyncResourceRequests[0].asset;
                model2DDoubleImageSpriteHolderB.sprite = (Sprite)asyncResourceRequests[1].asset;
            }
            else
            {
                model2DSingleImageSpriteHolder.sprite = (Sprite)asyncResourceRequests[0].asset;
            }
			
			// Both animators restart from time 0. OnBoxOpenAnimationComplete is reached later
			// through ToyViewerAnimationResponder.SpawnModel.
			boxAnimator.Play("Off", 0, 0f);
			itemAnimator.Play("Open", 0, 0f);
			AudioController.Play("UI_ToyOpen");
			waitingOnBoxOpenAnimationEvent = true;
		}

		// A finished unload clears the busy flag. In deferred-unload mode, this is where the load
		// requested by StartBoxOpenAnimation actually begins.
		if (unloadingUnusedAssetsOperation != null && unloadingUnusedAssetsOperation.isDone) {
			unloadingUnusedAssetsOperation = null;
			waitingOnUnloadAssetsOperation = false;

            if (!unloadPreviousAssetOnBoxClose)
            {
                StartAssetLoad();
            }
		}

		// On Android the back key is ignored during the open animation or an unload. Otherwise it
		// closes an opened box, firing the close triggers, or leaves the viewer.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && !waitingOnBoxOpenAnimationEvent && !waitingOnUnloadAssetsOperation) {
            if (hasBoxBeenOpened)
            {
                androidAnimator0.SetTrigger("Off");
                androidAnimator1.SetTrigger("Close");
                OnReturnToBoxSelection();
            }
            else
            {
                ReturnToTitle();
            }
		}
	}

	/// <summary>
	/// Stores the title screen used by ReturnToTitle, switches to the model-viewer camera and
	/// skybox, selects the first carousel item and may show the age gate.
	/// </summary>
	public void Launch(TitleScreen titleScreen) {
		this.titleScreen = titleScreen;

		toyViewerCamera = LegoBatmanUI.GetModelViewerUICamera();
		EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.UI_ToyViewer, true);
		UISkyboxSwitcher.CreateToyviewSkybox();
		
		gameObject.SetActive(true);
		toyViewerCamera.gameObject.SetActive(true);

		OnToyCarouselItemSelected(carouselItems[0]);

		rotatingCameraInput.SetCameraProfile(ModelViewerInputHandler.CameraProfile.Type.ToyViewerBox, true);

		ShowAgeGate();
	}

	/// <summary>
	/// Tears down the box, model and skybox and hides the viewer before handing control back.
	/// Clearing currentCarouselItem makes the next Launch select item 0 again even if it was
	/// already selected.
	/// </summary>
	public void ReturnToTitle() {
		UISkyboxSwitcher.DestroySkybox();

		UnityUtil.DestroyAllChildren(boxHolder);
		UnityUtil.DestroyAllChildren(modelHolder);

		currentCarouselItem = null;

		gameObject.SetActive(false);

        modelInstance = null;
		UnityUtil.DestroyAllChildren(modelHolder);

		UnityUtil.UnloadUnusedAssets();

  		titleScreen.ReturnFromSubscreen();

        AudioController.Play("UI_Back");
	}

	public void StartBoxOpenAnimation() {
		// Ignored while an unload or a load is still in flight, so a second tap cannot queue
		// duplicate requests.
		if (unloadingUnusedAssetsOperation != null || asyncResourceRequests.Count > 0) return;

		loadingText.SetActive(false);

        if (unloadPreviousAssetOnBoxClose)
        {
            StartAssetLoad();
        }
        else
        {
            StartUnload();
        }
	}

	/// <summary>
	/// Assumes Update already created modelInstance when the item has a prefab. The camera focuses
	/// on the child named Loc_Model under the model.
	/// </summary>
	public void OnBoxOpenAnimationComplete() {
        if (!string.IsNullOrEmpty(currentCarouselItem.toyPrefabName))
        {
			modelInstance.transform.localPosition = Vector3.zero;

            currentCarouselItem.cameraProfile.focusNode = UnityUtil.FindChild(modelInstance.transform, "Loc_Model");
            rotatingCameraInput.SetCameraProfile(currentCarouselItem.cameraProfile, false);
        }
        else if (!string.IsNullOrEmpty(currentCarouselItem.toySpriteNameB))
        {
            // Double Image
            ShowModel2DDoubleImage();
        }
        else
        {
            // Single Image
            ShowModel2DSingleImage();
        }
			
		videoButton.SetActive(false);
		// Clearing the requests stops Update from spawning again and lets StartBoxOpenAnimation
		// accept the next open.
		asyncResourceRequests.Clear();
		waitingOnBoxOpenAnimationEvent = false;
        hasBoxBeenOpened = true;
	}

	/// <summary>
	/// Returns the camera to the box profile and, in immediate-unload mode, destroys the model and
	/// starts the asset unload.
	/// </summary>
	public void OnReturnToBoxSelection() {
		rotatingCameraInput.SetCameraProfile(ModelViewerInputHandler.CameraProfile.Type.ToyViewerBox, false);
		AudioController.Play("UI_ToyBack");

        if (unloadPreviousAssetOnBoxClose)
        {
            StartUnload();
        }

        HideModel2D();

		hasBoxBeenOpened = false;
	}

    public void OnToyCarouselItemSelected(ToyViewerCarouselItem item) {
		// Null, or the item already selected, does nothing.
		if (item != null && item != currentCarouselItem) {
			UnityUtil.DestroyAllChildren(boxHolder);

			GameObject boxInstance = Instantiate(item.boxPrefab);
			boxInstance.transform.SetParent(boxHolder.transform, false);

			// Both the box label and the model label show displayName, translated from the Game
			// category.
			boxName.text = LocManager.Translate(item.displayName, LocManager.Category.Game);
			boxUniverse.text = LocManager.Translate(item.displayUniverse, LocManager.Category.Game);
			boxType.text = LocManager.Translate(item.displayType, LocManager.Category.Game);
			modelName.text = LocManager.Translate(item.displayName, LocManager.Category.Game);
			modelSkuNumber.text = item.skuNumber;
            modelSkuNumber2.text = item.skuNumber;

			// Moves the highlight from the previous item to the new one.
			if (currentCarouselItem != null) {
				currentCarouselItem.activeNode.SetActive(false);
				currentCarouselItem.inactiveNode.SetActive(true);
			}
			currentCarouselItem = item;
			currentCarouselItem.activeNode.SetActive(true);
			currentCarouselItem.inactiveNode.SetActive(false);
		}
	}
	
	/// <summary>
	/// Locks camera rotation while the popup is open; MoreInfoPopupClosed unlocks it.
	/// </summary>
	public void MoreInfoPopupTriggered() {
		rotatingCameraInput.lockInput = true;
		moreInfoHeader.text = LocManager.Translate(currentCarouselItem.displayName, LocManager.Category.Game);
		moreInfoSprite.sprite = currentCarouselItem.moreInfoSprite;
		AudioController.Play("UI_SelectItem");
	}

	public void MoreInfoPopupClosed() {
		rotatingCameraInput.lockInput = false;
		AudioController.Play("UI_Back");
	}

	/// <summary>
	/// Prefabs load from ToyViewerModels and sprites from ToyViewer2D under Resources. For example,
	/// an item with an empty prefab name and two sprite names queues two Sprite requests, which
	/// Update assigns to holders A and B. The loading text is shown only for prefabs.
	/// </summary>
	public void StartAssetLoad() {
		if (!string.IsNullOrEmpty(currentCarouselItem.toyPrefabName))
        {
            asyncResourceRequests.Add(Resources.LoadAsync("ToyViewerModels/" + currentCarouselItem.toyPrefabName));
            loadingText.SetActive(true);
        }
        else
        {
            asyncResourceRequests.Add(Resources.LoadAsync<Sprite>("ToyViewer2D/" + currentCarouselItem.toySpriteNameA));

            if (!string.IsNullOrEmpty(currentCarouselItem.toySpriteNameB))
            {
                asyncResourceRequests.Add(Resources.LoadAsync<Sprite>("ToyViewer2D/" + currentCarouselItem.toySpriteNameB));
            }
        }

		waitingOnBoxOpenAnimationEvent = false;
	}

	/// <summary>
	/// Drops this screen's references to the model and sprites before Resources.UnloadUnusedAssets
	/// runs; Update watches the returned operation.
	/// </summary>
	public void StartUnload() {
		UnityUtil.DestroyAllChildren(modelHolder);
        model2DSingleImageSpriteHolder.sprite = null;
        model2DDoubleImageSpriteHolderA.sprite = null;
        model2DDoubleImageSpriteHolderB.sprite = null;
        HideModel2D();
		loadingText.SetActive(false);

		waitingOnUnloadAssetsOperation = true;
		unloadingUnusedAssetsOperation = Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Also returns true for an empty list. Whenever every request is done, it hides the loading
	/// text as a side effect.
	/// </summary>
	public bool IsAssetLoadComplete() {
		foreach (ResourceRequest request in asyncResourceRequests) {
			if (!request.isDone) return false;
		}
		loadingText.SetActive(false);
		return true;
	}

	public void OnVideoButtonPressed() {
		VideoDatabase.PlayVideo(videoData, OnVideoPlaybackComplete);		
	}

	public void OnVideoPlaybackComplete(bool firstWatch) {
	}

    /// <summary>
    /// Leaves the toggle button as it is; HideModel2D is what turns it off.
    /// </summary>
    public void ShowModel2DSingleImage()
    {
        model2DSingleImageParentNode.SetActive(true);
        model2DDoubleImageParentNode.SetActive(false);
    }

    /// <summary>
    /// Always starts on image A, with the toggle button shown.
    /// </summary>
    public void ShowModel2DDoubleImage()
    {
        model2DSingleImageParentNode.SetActive(false);
        model2DDoubleImageParentNode.SetActive(true);
        model2DToggleButton.SetActive(true);
        model2DDoubleImageSpriteHolderA.gameObject.SetActive(true);
        model2DDoubleImageSpriteHolderB.gameObject.SetActive(false);
        model2DIsShowingImageA = true;
    }

    public void ToggleModel2DDoubleImage()
    {
        model2DIsShowingImageA = !model2DIsShowingImageA;
        model2DDoubleImageSpriteHolderA.gameObject.SetActive(model2DIsShowingImageA);
        model2DDoubleImageSpriteHolderB.gameObject.SetActive(!model2DIsShowingImageA);
    }

    public void HideModel2D()
    {
        model2DSingleImageParentNode.SetActive(false);
        model2DDoubleImageParentNode.SetActive(false);
        model2DToggleButton.SetActive(false);
    }

	/// <summary>
	/// The stored flag defaults to 1, so the popup shows until the player presses continue once.
	/// </summary>
	private void ShowAgeGate()
	{
		if (PlayerPrefs.GetInt("toy_viewer_age_gate", 1) == 1)
		{
			agePopUp.SetActive(true);
		}
	}

	/// <summary>
	/// Leaves the viewer without storing anything, so the gate appears again on the next launch.
	/// </summary>
	public void AgeGateClosePressed()
	{
		ReturnToTitle();
	}

	public void AgeGateContinuePressed()
	{
		// Stores 0 so later launches skip the popup.
		PlayerPrefs.SetInt("toy_viewer_age_gate", 0);

		agePopUp.SetActive(false);
	}
}
