// Stand-in for the Unity engine: UnityEngine.Touch, one finger on the screen.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }

        /// <summary>In screen pixels, from the bottom left.</summary>
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }
}
