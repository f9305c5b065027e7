// Stand-in for the Unity engine: UnityEngine.RuntimePlatform, with the engine's value.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }
}
