/*
 * Spawns a skybox prefab from Resources/UI as a child of the singleton, using one prefab for the
 * builder and one for the toy viewer. The public calls do nothing when no instance exists.
 * DestroySkybox removes every child of the instance, so all skyboxes created so far are cleared
 * together.
 */
using UnityEngine;

public class UISkyboxSwitcher : MonoBehaviour {
    public static UISkyboxSwitcher instance;

    public string builderSkyboxPrefabName;
    public string toyviewerSkyboxPrefabName;

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }

    public static void CreateBuilderSkybox() {
        if (instance != null) {
            CreateSkybox(instance.builderSkyboxPrefabName);
        }
    }

	public static void CreateToyviewSkybox() {
		if (instance != null) {
			CreateSkybox(instance.toyviewerSkyboxPrefabName);
		}
	}

    /// <summary>
    /// Reached only through the public wrappers that check instance, since it dereferences it.
    /// </summary>
    private static void CreateSkybox(string prefabName)
    {
        GameObject prefab = Resources.Load("UI/" + prefabName) as GameObject;
        GameObject skyboxInstance = Instantiate(prefab);
        skyboxInstance.transform.SetParent(instance.transform, false);
    }
	
	public static void DestroySkybox() {
        if (instance != null) {
            UnityUtil.DestroyAllChildren(instance.gameObject);
        }
    }
}
