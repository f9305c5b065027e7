// Stand-in for the Unity engine: UnityEngine.CanvasGroup, a holder of its alpha and interactable.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
