/*
 * A track chunk prefab holding serialized object placements and candidate kit prefabs. At game
 * time InitialiseForGame picks one kit at random, swaps it and each placed object for the variant
 * of the given area, takes instances from the kit and object pools, then registers every direct
 * child that has a TrackObject and initialises trigger volumes with the track's player.
 * OnDestruction tears down the registered objects and returns the kit to the pool under the prefab
 * it was taken for. The editor path instantiates placements and all candidate kits under an
 * "available_kits" container, which the game path deletes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local position, rotation and scale of one prefab inside the chunk, applied when it is spawned.
/// </summary>
[System.Serializable]
public class TrackObjectData
{
    public GameObject prefab;
    public Vector3 transformPosition;
    public Vector3 transformScale;
    public Quaternion transformRotation;
}

public class TrackChunk_New : MonoBehaviour
{
    // editor specific stuff
    // ---------------------------------------------------------------------------------
    public List<TrackObjectData> objectData;
    public List<TrackKit> kitPrefabs;
    /// <summary>
    /// Set by InitialiseForEditor; while true, the game path does not spawn objects from
    /// objectData.
    /// </summary>
    public bool isEditorInitialised;

    // ---------------------------------------------------------------------------------

    [HideInInspector]
    public TrackDifficultyData_New difficulty;
    [HideInInspector]
    public Track track;

    /// <summary>
    /// The area-mapped prefab chosen at game time, kept as the pool key for OnDestruction.
    /// </summary>
    public GameObject kitPrefab;
    [HideInInspector]
    public TrackKit kitInstance;
    GameObject kitContainer;

    [HideInInspector]
    public List<TrackObject> trackObjects; // all track objects not attached to the kit = moving grabbables... etc

    public void InitialiseForGame(TrackArea trackArea)
    {
        // delete the available kits object
        GameObject availableKitsObject = UnityUtil.FindChild(transform, "available_kits");
        if (availableKitsObject != null)
        {
            Destroy(availableKitsObject);
        }

        if (kitContainer == null)
        {
            kitContainer = new GameObject("kit_container");
            kitContainer.transform.SetParent(transform, false);
        }

        // choose a kit from the prefab
        GameObject kit = kitPrefabs[Random.Range(0, kitPrefabs.Count)].gameObject;

        // replace the kit for the correct environment
        kit = EnvironmentSwapper.FindMappedTrack(kit, trackArea);
        // Stored even when null, since it is the key the instance is later returned under.
        kitPrefab = kit;

        // loading in a chunk for the first time
        if (kit != null)
        {
            kitInstance = TrackKitPool.Get(kit).GetComponent<TrackKit>();
            kitInstance.transform.SetParent(kitContainer.transform, false);
            kitInstance.SetActive(true);
            kitInstance.chunk = this;
        }
        else
        {
            Debug.LogError("[TrackChunk] attempted to load null kit in chunk: " + name);
        }

        // only initialise stuff not in the editor mode
        if (!isEditorInitialised)
        {
            // don't spawn anything in if the debug flag is on
            if (track == null || !track.debugDontSpawnObstacles)
            {
                // spawn track objects
                foreach (var trackObjectData in objectData)
                {
                    if (trackObjectData.prefab == null)
                    {
                        continue;
                    }

                    // Each placement is mapped to the area's variant before being taken from the
                    // object pool.
                    var trackObject = TrackObjectPool.Get(EnvironmentSwapper.FindMappedObject(trackObjectData.prefab, trackArea));

                    if (trackObject != null)
                    {
                        trackObject.transform.SetParent(transform, false);
                        trackObject.transform.localPosition = trackObjectData.transformPosition;
                        trackObject.transform.localRotation = trackObjectData.transformRotation;
                        trackObject.transform.localScale = trackObjectData.transformScale;
                    }
                }
            }
        }

        // Capacity is the direct child counts of the chunk and kit, the most
        // InitialiseChildrenFast can add.
        trackObjects = new List<TrackObject>(gameObject.transform.childCount + kitInstance.transform.childCount);
        InitialiseChildrenFast(gameObject);
        InitialiseChildrenFast(kitInstance.gameObject);
    }

    // child objects of a timeline are guaranteed to be trackobjects
    // kits dont actually have any direct children, so in this case its okay
    public void InitialiseChildrenFast(GameObject parent)
    {
        // Only direct children are visited; a child with a TrackObject is registered and never
        // also treated as a trigger volume.
        int childCount = parent.transform.childCount;

        for (int i = 0; i < childCount; ++i)
        {
            var go = parent.transform.GetChild(i).gameObject;
            var trackObject = go.GetComponent<TrackObject>();

            if (trackObject != null)
            {
                trackObject.OnInitialised(this);
                trackObjects.Add(trackObject);
            }
            else
            {
                var triggerVolume = go.GetComponent<TriggerVolume>();

                // initialising a trigger volume
                if (triggerVolume != null)
                {
                    // Trigger volumes need the track to be set, since they take its player and
                    // this chunk's kit.
                    triggerVolume.Initialise(track.player, kitInstance);
                }
            }
        }
    }

    /// <summary>
    /// Searches the whole hierarchy, inactive objects included, and replaces the list instead of
    /// appending.
    /// </summary>
    public void InitialiseChildrenSlow()
    {
        trackObjects = new List<TrackObject>(GetComponentsInChildren<TrackObject>(true));
        foreach (var trackObject in trackObjects)
        {
            trackObject.OnInitialised(this);
        }

        var triggerVolumes = GetComponentsInChildren<TriggerVolume>(true);
        foreach (var triggerVolume in triggerVolumes)
        {
            triggerVolume.Initialise(track.player, kitInstance);
        }
    }

    public void RemoveTrackObject(TrackObject target)
    {
        // Only the first match is nulled.
        for (int i = 0; i < trackObjects.Count; ++i)
        {
            if (trackObjects[i] == target)
            {
                trackObjects[i] = null;
                break;
            }
        }
    }

    public void OnDestruction()
    {
        if (trackObjects != null)
        {
            foreach (var trackObject in trackObjects)
            {
                if (trackObject != null)
                {
                    trackObject.OnDestroyTrackObject();
                }
            }

            trackObjects = null;
        }

        // Objects are notified and the list dropped before the kit is torn down and pooled.
        kitInstance.OnDestruction();
        // The kit goes back to the pool under the prefab it was taken for.
        TrackKitPool.Return(kitPrefab, kitInstance.gameObject);
    }
    
    // misc

    public void InitialiseForEditor()
    {
        // Runs once until the flag is cleared.
        if (isEditorInitialised)
        {
            return;
        }

        // destroy any track objects already as children
        DestroyTrackObjects();

        foreach (var trackObjectData in objectData)
        {
            // sanity check
            if (trackObjectData.prefab == null)
            {
                continue;
            }

            var objectInstance = Instantiate(trackObjectData.prefab, null, true);
            objectInstance.transform.SetParent(transform, false);
            objectInstance.transform.localPosition = trackObjectData.transformPosition;
            objectInstance.transform.localRotation = trackObjectData.transformRotation;
            objectInstance.transform.localScale = trackObjectData.transformScale;

            var trackObject = objectInstance.GetComponent<TrackObject>();
            if (trackObject)
            {
                trackObject.OnCreation(trackObjectData.prefab);
            }
            else
            {
                Debug.Log("[TrackChunk] missing TrackObject script in prefab: " + trackObjectData.prefab.name);
            }
        }

        // find the potential kit container
        if (kitContainer == null)
        {
            // Created unparented and attached to the chunk below, after its old children are
            // cleared.
            kitContainer = new GameObject("available_kits");
        }

        // clean all kits in container first
        UnityUtil.DestroyAllChildren(kitContainer, false);

        // init kits
        kitContainer.transform.SetParent(transform);
        foreach (var kitPrefab in kitPrefabs)
        {
            GameObject kit = Instantiate(kitPrefab.gameObject, null, true);
            kit.transform.SetParent(kitContainer.transform, false);
            kit.SetActive(false);
        }

        if (kitContainer.transform.childCount > 0)
        {
            // Only the first candidate kit is shown as the preview.
            kitContainer.transform.GetChild(0).gameObject.SetActive(true);
        }        

        isEditorInitialised = true;
    }

    public void DestroyTrackObjects()
    {
        // Children are collected first so none are destroyed while the transform is being
        // enumerated.
        List<GameObject> toDelete = new List<GameObject>();

        // find all children for deletion
        foreach (Transform child in transform)
        {
            if (child.gameObject.GetComponent<TriggerVolume>() != null)
            {
                continue;
            }

            if (child.gameObject.GetComponent<TrackObjectGrappleBeamPoint>() != null)
            {
                continue;
            }

            toDelete.Add(child.gameObject);
        }
        
        foreach (GameObject go in toDelete)
        {
            // DestroyImmediate removes them at once, so the spawning that follows sees no
            // leftovers.
            DestroyImmediate(go);
        }
    }
}
