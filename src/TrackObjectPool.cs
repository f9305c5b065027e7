using UnityEngine;

public class TrackObjectPool : MonoBehaviour
{
    private static TrackObjectPool instance = null;
    private GenericObjectPool source = null;

    /// <summary>
    /// The static calls go to the last TrackObjectPool to wake. It needs a GenericObjectPool on
    /// the same object.
    /// </summary>
    private void Awake()
    {
        instance = this;
        source = GetComponent<GenericObjectPool>();
        source.Initialise("TrackObjectPool");
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// The TrackObject of a pooled instance of prefab. If no pool is awake, instance is null and
    /// the call throws.
    /// </summary>
    public static TrackObject Get(GameObject prefab)
    {
        return instance.source.Get(prefab).GetComponent<TrackObject>();
    }
}
