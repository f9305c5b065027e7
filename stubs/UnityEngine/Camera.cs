// Stand-in for the Unity engine: UnityEngine.Camera, a holder of its settings; it renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public int eventMask = -1;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float fieldOfView = 60f;
    }
}
