// Stand-in for the Unity engine: UnityEngine.Application. An Android phone, the one the game is
// made for (so Escape is the phone's back key); online unless the host says offline; Quit ends the
// host loop.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static NetworkReachability internetReachability
        {
            get { return EngineHost.offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void Quit()
        {
            EngineHost.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("open url: " + url);
        }
    }
}
