/*
 * Creates and destroys the 3D backdrops used behind several UI screens, with one prefab name per
 * screen set in the inspector. Each static Initialise call loads that prefab from Resources/UI and
 * parents it under the singleton. It keeps the new object or its component so the matching Destroy
 * call can remove it later. The instance is set in Awake and cleared in OnDestroy, so the static
 * calls need that object present in the scene.
 */
using UnityEngine;

public class UI3DBackgrounds : MonoBehaviour {
    public static UI3DBackgrounds instance;

	public string costumeSelectBackgroundPrefabName;
	private CostumeSelectBackground costumeSelectBackgroundInstance;

	public string eorBackgroundPrefabName;
	private EORBackground eorBackgroundInstance;

	public string djBackgroundPrefabName;
	private DJModeBackground djBackgroundInstance;

	public string cutsceneBackgroundPrefabName;
	private GameObject cutsceneBackgroundInstance;

    public void Awake() {
        instance = this;
    }

    public void OnDestroy() {
        instance = null;
    }
	
	public static CostumeSelectBackground InitialiseCostumeSelect() {
		GameObject backdrop = instance.InitialiseBackgroundModel(instance.costumeSelectBackgroundPrefabName);
		// GetComponent looks only on the root of the spawned prefab.
		instance.costumeSelectBackgroundInstance = backdrop.GetComponent<CostumeSelectBackground>();
		return instance.costumeSelectBackgroundInstance;
	}

	public static DJModeBackground InitialiseDJMode() {
		GameObject backdrop = instance.InitialiseBackgroundModel(instance.djBackgroundPrefabName);
		instance.djBackgroundInstance = backdrop.GetComponent<DJModeBackground>();
		return instance.djBackgroundInstance;
	}

	public static EORBackground InitialiseEOR() {
		GameObject backdrop = instance.InitialiseBackgroundModel(instance.eorBackgroundPrefabName);
		instance.eorBackgroundInstance = backdrop.GetComponent<EORBackground>();
		return instance.eorBackgroundInstance;
	}
	
	public static GameObject InitialiseCutscene() {
		instance.cutsceneBackgroundInstance = instance.InitialiseBackgroundModel(instance.cutsceneBackgroundPrefabName);
		return instance.cutsceneBackgroundInstance;
	}
	
	public static void DestroyCostumeSelect() {
		// Destroys the backdrop's whole GameObject, not just the stored component.
		Destroy(instance.costumeSelectBackgroundInstance.gameObject);
	}

	public static void DestroyDJ() {
		Destroy(instance.djBackgroundInstance.gameObject);
	}

	public static void DestroyEOR() {
		Destroy(instance.eorBackgroundInstance.gameObject);
	}

	public static void DestroyCutscene() {
		// The cutscene backdrop is stored as a plain GameObject, so it is destroyed directly.
		Destroy(instance.cutsceneBackgroundInstance);
	}
	
    /// <summary>
    /// Parenting with worldPositionStays set to false keeps the prefab's local transform relative
    /// to this object.
    /// </summary>
    private GameObject InitialiseBackgroundModel(string prefabName)
    {
        GameObject prefab = Resources.Load("UI/" + prefabName) as GameObject;
        GameObject backgroundInstance = Instantiate(prefab);
        backgroundInstance.transform.SetParent(transform, false);
        return backgroundInstance;
    }
}
