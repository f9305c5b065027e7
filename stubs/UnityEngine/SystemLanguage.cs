// Stand-in for the Unity engine: UnityEngine.SystemLanguage (the engine's value for English).
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }
}
