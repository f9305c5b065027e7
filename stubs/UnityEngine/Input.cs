// Stand-in for the Unity engine: UnityEngine.Input. The host sets the touches and keys of a frame
// (EngineHost.SetInput). As on a phone, the first touch also shows as mouse button 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Touch[] pendingTouches = new Touch[0];
        static KeyCode[] pendingKeys = new KeyCode[0];
        static Touch[] touches = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Vector3 lastMousePosition;

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>True during the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>Where the first touch is, or was last.</summary>
        public static Vector3 mousePosition
        {
            get { return lastMousePosition; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Began;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && touches.Length > 0 && touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
        }

        internal static void Set(Touch[] frameTouches, KeyCode[] frameKeys)
        {
            pendingTouches = frameTouches ?? new Touch[0];
            pendingKeys = frameKeys ?? new KeyCode[0];
        }

        internal static void BeginFrame()
        {
            touches = pendingTouches;
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingTouches = new Touch[0];
            pendingKeys = new KeyCode[0];
            if (touches.Length > 0)
            {
                lastMousePosition = touches[0].position;
            }
        }

        internal static void EndFrame()
        {
            touches = new Touch[0];
            keysDown.Clear();
        }

        internal static void Reset()
        {
            Set(null, null);
            EndFrame();
            lastMousePosition = Vector3.zero;
        }
    }
}
