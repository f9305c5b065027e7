using UnityEngine;

/// <summary>
/// A behaviour with one instance reached through inst: the first one to wake, or one made on a
/// new GameObject named after T when none is awake.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance = null;

    public static T inst
    {
        get
        {
            if (instance == null)
            {
                // AddComponent wakes the new component, and its Awake sets instance.
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    /// <summary>
    /// A second one that wakes while the first lives is left unused.
    /// </summary>
    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
