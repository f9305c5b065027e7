// Stand-in for TORVONO's SingletonCrossSceneAutoCreate plug-in class: the instance is made on first use.
using UnityEngine;

namespace TORVONO
{
    public class SingletonCrossSceneAutoCreate<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        /// <summary>The one instance; a GameObject named after T holding it is made on first use or after it was destroyed.</summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }
    }
}
