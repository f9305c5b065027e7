// Stand-in for the Unity engine: UnityEngine.UI.Text, a holder of its text.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";
    }
}
