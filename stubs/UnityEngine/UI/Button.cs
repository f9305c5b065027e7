// Stand-in for the Unity engine: UnityEngine.UI.Button. A press is the host's `call` of the handler.
namespace UnityEngine.UI
{
    public class Button : Selectable
    {
    }
}
