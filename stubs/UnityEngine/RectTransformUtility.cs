// Stand-in for the Unity engine: UnityEngine.RectTransformUtility. Without a layout the rectangle
// is the one the scene set on the RectTransform (screenRect).
namespace UnityEngine
{
    public class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return rect.screenRect.Contains(screenPoint);
        }
    }
}
