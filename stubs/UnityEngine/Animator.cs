// Stand-in for the Unity engine: UnityEngine.Animator. Plays no clips; it remembers the state
// played and the parameters set, so the game's logic and the tests can see them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;

        /// <summary>Stand-in only: the state last given to Play.</summary>
        public string currentState { get; private set; }

        /// <summary>Stand-in only: every trigger set, in order (ResetTrigger takes a name out).</summary>
        public List<string> triggers = new List<string>();

        /// <summary>Stand-in only: the bools set.</summary>
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Stand-in only: the floats set.</summary>
        public Dictionary<string, float> floats = new Dictionary<string, float>();

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            currentState = stateName;
        }

        public void SetTrigger(string name) { triggers.Add(name); }

        public void ResetTrigger(string name) { triggers.RemoveAll(t => t == name); }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public void SetFloat(string name, float value) { floats[name] = value; }
    }
}
