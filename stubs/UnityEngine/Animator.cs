// Stand-in for the Unity engine: UnityEngine.Animator. Plays no clips; it remembers the state
// played and the triggers set, so the tests can see them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;

        /// <summary>Stand-in only: the state last given to Play.</summary>
        public string currentState { get; private set; }

        /// <summary>Stand-in only: every trigger set, in order.</summary>
        public List<string> triggers = new List<string>();

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            currentState = stateName;
        }

        public void SetTrigger(string name) { triggers.Add(name); }
    }
}
