// Stand-in for the Unity engine: UnityEngine.UI.Selectable, a holder of whether it can be used.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }
}
