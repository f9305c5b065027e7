// Stand-in for the Unity engine: UnityEngine.FullScreenMovieControlMode.
namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Full,
        Minimal,
        CancelOnInput,
        Hidden
    }
}
