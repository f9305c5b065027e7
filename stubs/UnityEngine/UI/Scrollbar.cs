// Stand-in for the Unity engine: UnityEngine.UI.Scrollbar, a holder of its value.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public float value;
    }
}
