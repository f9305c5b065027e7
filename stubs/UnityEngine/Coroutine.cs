// Stand-in for the Unity engine: UnityEngine.Coroutine, a routine run by the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;

        // What it waits for since its last yield (at most one is set; none means one frame).
        internal int yieldFrame;
        internal double? resumeTime;
        internal bool endOfFrame;
        internal AsyncOperation waitOperation;
        internal WWW waitWWW;
        internal Coroutine waitCoroutine;

        /// <summary>Coroutines that yielded this one and resume when it ends.</summary>
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }
}
