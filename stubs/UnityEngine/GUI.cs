// Stand-in for the Unity engine: UnityEngine.GUI. There is no renderer: labels show nothing.
namespace UnityEngine
{
    public class GUI
    {
        public static Color contentColor { get; set; } = Color.white;

        public static void Label(Rect position, string text)
        {
        }
    }
}
