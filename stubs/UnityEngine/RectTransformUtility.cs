// Stand-in for the Unity engine: UnityEngine.RectTransformUtility. Without a layout no rectangle
// holds a screen point.
namespace UnityEngine
{
    public class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return false;
        }
    }
}
