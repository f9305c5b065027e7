using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps returned instances of each prefab, inactive, under a holder object beneath this pool,
/// and hands them out again before making new ones.
/// </summary>
public class GenericObjectPool : MonoBehaviour
{
    private string poolName = null;
    private Dictionary<GameObject, List<GameObject>> freeInstances = new Dictionary<GameObject, List<GameObject>>();
    private Dictionary<GameObject, Transform> holders = new Dictionary<GameObject, Transform>();

    /// <summary>
    /// The name prefixes the holder objects, one per prefab.
    /// </summary>
    public void Initialise(string name)
    {
        poolName = name;
    }

    /// <summary>
    /// An active instance of prefab with no parent: a returned one if any, else a new copy.
    /// </summary>
    public GameObject Get(GameObject prefab)
    {
        List<GameObject> free;
        if (freeInstances.TryGetValue(prefab, out free) && free.Count > 0)
        {
            GameObject instance = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            instance.transform.SetParent(null, false);
            instance.SetActive(true);
            return instance;
        }

        return Instantiate(prefab);
    }

    /// <summary>
    /// As Get(prefab), placed under attachTo at its local origin.
    /// </summary>
    public GameObject Get(GameObject prefab, GameObject attachTo)
    {
        List<GameObject> free;
        if (freeInstances.TryGetValue(prefab, out free) && free.Count > 0)
        {
            GameObject instance = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            instance.transform.SetParent(attachTo.transform, false);
            instance.SetActive(true);
            return instance;
        }

        return Instantiate(prefab, attachTo.transform);
    }

    /// <summary>
    /// Deactivates the instance and keeps it for the next Get of prefab.
    /// </summary>
    public void Return(GameObject prefab, GameObject prefabInstance)
    {
        prefabInstance.SetActive(false);
        prefabInstance.transform.SetParent(Holder(prefab), false);

        List<GameObject> free;
        if (!freeInstances.TryGetValue(prefab, out free))
        {
            free = new List<GameObject>();
            freeInstances[prefab] = free;
        }
        free.Add(prefabInstance);
    }

    private Transform Holder(GameObject prefab)
    {
        Transform holder;
        if (!holders.TryGetValue(prefab, out holder))
        {
            holder = new GameObject(poolName + "_" + prefab.name).transform;
            holder.SetParent(transform, false);
            holders[prefab] = holder;
        }
        return holder;
    }
}
