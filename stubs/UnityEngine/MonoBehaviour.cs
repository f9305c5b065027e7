// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, the base of the game's scripts.
// Its messages (Awake, OnEnable, Start, Update, ...) are found by name and sent by the Engine class.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs routine to its first yield now; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

    }
}
