// Stand-in for the Unity engine: UnityEngine.UI.Graphic, a holder of its colour; it draws nothing.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
