/*
 * Wraps one GenericObjectPool, labelled "PFXPool", in static calls for getting and returning
 * particle effect instances, plus a Play helper.
 */
using UnityEngine;

public class PFXPool : MonoBehaviour
{
    private static PFXPool instance = null;

    private GenericObjectPool source = null;

    private void Awake()
    {
        instance = this;
        source = GetComponent<GenericObjectPool>();
        source.Initialise("PFXPool");
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Needs this component's Awake to have run; before that, or after OnDestroy, instance is null
    /// and the call throws.
    /// </summary>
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

    /// <summary>
    /// Skips null objects and objects without a ParticleSystem; otherwise it activates the object
    /// and clears leftover particles before playing.
    /// </summary>
    public static void Play(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return;
        }

        ParticleSystem particleSystem = gameObject.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            gameObject.SetActive(true);
            particleSystem.Clear();
            particleSystem.Play();
        }
    }
}
