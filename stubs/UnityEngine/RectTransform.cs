// Stand-in for the Unity engine: UnityEngine.RectTransform, the Transform of UI objects. No layout
// is computed: the screen rectangle an object covers is set by the scene.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>Stand-in only: the screen rectangle, in pixels, that the object covers.</summary>
        public Rect screenRect;
    }
}
