/*
 * The same static wrapper as PFXPool, around a GenericObjectPool labelled "TrackKitPool"; the last
 * instance to wake serves every call.
 */
using UnityEngine;

public class TrackKitPool : MonoBehaviour
{
    private static TrackKitPool instance = null;
    private GenericObjectPool source = null;

    private void Awake()
    {
        instance = this;
        source = GetComponent<GenericObjectPool>();
        source.Initialise("TrackKitPool");
    }

    private void OnDestroy()
    {
        // Once the component is destroyed, calls throw on the null instance instead of reaching a
        // destroyed pool.
        instance = null;
    }

    public static GameObject Get(GameObject prefab)
    {
        return instance.source.Get(prefab);
    }

    public static GameObject Get(GameObject prefab, GameObject attachTo)
    {
        return instance.source.Get(prefab, attachTo);
    }

    public static void Return(GameObject prefab, GameObject prefabInstance)
    {
        instance.source.Return(prefab, prefabInstance);
    }
}
