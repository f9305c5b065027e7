// Stand-in for the Unity engine: UnityEngine.UI.Image, a holder of its sprite.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
