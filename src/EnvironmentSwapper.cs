/*
 * Maps a track-object prefab and a TrackArea to the prefab to use in that area, using two lookup
 * tables that Awake builds: one from the inspector groupings and one from a CSV of names resolved
 * against the prefabs loaded from Resources/TrackObjects. Both tables map a prefab to an array
 * indexed by (int)TrackArea, so enum values are assumed to run from 0 to the count minus one. The
 * static Find methods read the last awakened instance, so they can only be called between this
 * component's Awake and OnDestroy. An unmapped prefab is logged and returned unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentSwapper : MonoBehaviour 
{
    [Serializable]
    public struct AreaObjectMapping
    {
        public TrackArea                area;
        public GameObject               trackObjectPrefab;
    }

    [Serializable]
    public struct ObjectGrouping
    {
        public List<AreaObjectMapping>  mappings;
    };

    private static EnvironmentSwapper instance;

    public List<ObjectGrouping>         trackGroupings;
    public TextAsset                    trackObjectMappingsCSV;

    /// <summary>
    /// Built from the CSV. A listed key starts with every area slot set to the key itself, so a
    /// missing or unknown column keeps the original prefab.
    /// </summary>
    private Dictionary<GameObject, GameObject[]> objectMap;
    /// <summary>
    /// Built from trackGroupings. Area slots that no mapping in the group fills stay null, so
    /// FindMappedTrack can return null for them.
    /// </summary>
    private Dictionary<GameObject, GameObject[]> trackMap;
    
    private GameObject[]                allTrackObjects;

    //--------------------------------------------------------------------------

    private void Awake()
    {
        GenerateMap(trackGroupings, out trackMap);
        objectMap = ParseCSV(trackObjectMappingsCSV);
        instance = this;
    }

    //--------------------------------------------------------------------------

    private void OnDestroy()
    {
        instance = null;
    }

    //--------------------------------------------------------------------------

    public static GameObject FindMappedObject(GameObject objectPrefab, TrackArea area)
    {
        // Reads the static instance, so this throws if no EnvironmentSwapper has awakened or it
        // has been destroyed.
        return Find(objectPrefab, area, instance.objectMap);
    }

    //--------------------------------------------------------------------------

    public static GameObject FindMappedTrack(GameObject trackPrefab, TrackArea area)
    {
        return Find(trackPrefab, area, instance.trackMap);
    }

    //--------------------------------------------------------------------------

    private static void GenerateMap(List<ObjectGrouping> source, out Dictionary<GameObject, GameObject[]> dest) 
    {
        //pre-parse data
        int areaCount = Enum.GetNames(typeof(TrackArea)).Length;

        //generate dictionary
        dest = new Dictionary<GameObject, GameObject[]>();

        foreach(ObjectGrouping group in source)
        {
            // One array is shared by every prefab in the group and filled as the loop goes. For
            // example, a group mapping Batcave to A and Gotham to B gives both A and B the same
            // array holding A and B.
            GameObject[] mappings = new GameObject[areaCount];

            foreach (AreaObjectMapping mapping in group.mappings)
            {
                mappings[(int)mapping.area] = mapping.trackObjectPrefab;
                if (!dest.ContainsKey(mapping.trackObjectPrefab))
                    dest.Add(mapping.trackObjectPrefab, mappings);
            }
        }
    }

    //--------------------------------------------------------------------------

    private static GameObject Find(GameObject prefab, TrackArea area, Dictionary<GameObject, GameObject[]> mappings)
    {
        GameObject[] areaObjects;
        if (mappings.TryGetValue(prefab, out areaObjects))
            return areaObjects[(int)area];

        Debug.Log("[EnvironmentSwapper] could not find mappings for: " + prefab.name);
        // Falls back to the prefab that was passed in, so callers still get an object to spawn.
        return prefab;
    }

    //--------------------------------------------------------------------------
    
    private Dictionary<GameObject, GameObject[]> ParseCSV(TextAsset csv)
    {
        int                 areaCount = Enum.GetNames(typeof(TrackArea)).Length;

        Dictionary<GameObject, GameObject[]> mappings = new Dictionary<GameObject, GameObject[]>();

        GameObject[] trackObjects = Resources.LoadAll<GameObject>("TrackObjects");
        // Each line is trimmed, which also drops a trailing '\r' from CRLF text. Each
        // comma-separated field is then trimmed too.
        foreach (string line in csv.text.Split('\n')) 
        {
            string[] parts = line.Trim().Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim();

            // Split always returns at least one field, so parts[0] exists. Blank lines and lines
            // whose first field starts with '#' are skipped.
            if (parts[0] == String.Empty || parts[0][0] == '#')
                continue;

            GameObject key = FindResource(parts[0], trackObjects);
            if (key)
            {
                // For a repeated key, the first row wins and later rows are only logged.
                if (mappings.ContainsKey(key))
                {
                    Debug.Log("[EnvironmentSwapper] duplicate key: " + key.name);
                    continue;
                }

                GameObject[] areaObjects = new GameObject[areaCount];
                for(int i = 0; i < areaCount; i++)
                {
                    areaObjects[i] = key;
                }

                // Column i fills area slot i - 1. Columns past the area count are ignored, and a
                // name that matches no resource leaves the key in that slot. With four areas, the
                // row "K,A,X,C", where X matches nothing, gives [A, K, C, K].
                for(int i = 1, j = 0; i < parts.Length && j < areaCount; i++, j++)
                {
                    GameObject resource = FindResource(parts[i], trackObjects);
                    if (resource)
                        areaObjects[j] = resource;
                }

                mappings.Add(key, areaObjects);
            }
            else
            {
                Debug.Log("[EnvironmentSwapper] failed to parse key: " + parts[0]);
            }
        }

        return mappings;
    }
    
    //--------------------------------------------------------------------------
    
    private GameObject FindResource(string resourceName, GameObject[] availableResources)
    {
        // This is a linear search by exact name, so the first match wins. It returns null when
        // nothing matches, which the callers test with Unity's bool conversion.
        for(int i = 0; i < availableResources.Length; i++)
        {
            if (availableResources[i].name == resourceName)
                return availableResources[i];
        }
        return null;
    }
}
