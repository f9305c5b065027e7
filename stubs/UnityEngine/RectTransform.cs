// Stand-in for the Unity engine: UnityEngine.RectTransform, the Transform of UI objects. No layout
// is computed.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
    }
}
