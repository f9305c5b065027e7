// Stand-in for the Unity engine: UnityEngine.AnimationCurve, keys joined by straight lines.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        bool smooth;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public int length { get { return keys.Length; } }

        /// <summary>Value at time: straight between keys, the end key's value outside them.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
                    // Unity bends the curve through each key's tangents, which are zero for
                    // Keyframe(time, value); this stub joins keys made by the constructor with
                    // straight lines and smooths only EaseInOut curves.
                    return smooth ? Mathf.SmoothStep(a.value, b.value, t) : Mathf.Lerp(a.value, b.value, t);
                }
            }
            return keys[keys.Length - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>From valueStart to valueEnd, easing in and out.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            AnimationCurve curve = Linear(timeStart, valueStart, timeEnd, valueEnd);
            curve.smooth = true;
            return curve;
        }
    }
}
