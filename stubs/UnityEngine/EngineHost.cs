// Stand-in only (no such class in the Unity engine): the entry the host program and the tests use
// to do what the engine's player does: reset, load a scene built in code, pass input, run frames.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Where Resources finds its text files.</summary>
        public static string resourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;

        /// <summary>No http(s) is reached and Application.internetReachability says NotReachable.</summary>
        internal static bool offline;

        /// <summary>Clears the scene (every object destroyed at once, without messages), the registered
        /// resources, input, coroutines and Time; loads PlayerPrefs from saveFile; seeds Random.</summary>
        public static void Reset(string saveFile, int seed, bool offline)
        {
            Engine.Clear();
            Resources.Clear();
            Input.Reset();
            Time.Reset();
            PlayerPrefs.Load(saveFile);
            Random.InitState(seed);
            EngineHost.offline = offline;
            quitRequested = false;
        }

        /// <summary>Objects made until Dispose get no messages yet; at Dispose, in creation order, each
        /// component active in the hierarchy gets Awake then OnEnable, as when a scene loads.</summary>
        public static IDisposable LoadScene()
        {
            Engine.loadingDepth++;
            return new Scope(EndLoadScene);
        }

        /// <summary>GameObjects made until Dispose are prefab assets: never sent messages, not in the scene.</summary>
        public static IDisposable Assets()
        {
            Engine.assetsDepth++;
            return new Scope(() => Engine.assetsDepth--);
        }

        /// <summary>What Input shows during the next RunFrame only.</summary>
        public static void SetInput(Touch[] touches, KeyCode[] keysDown)
        {
            Input.Set(touches, keysDown);
        }

        /// <summary>One frame: Time advances, Start for the newly live behaviours, Update for the live
        /// ones, the coroutines, then WaitForEndOfFrame and the pending destroys; input is cleared.</summary>
        public static void RunFrame(float deltaTime)
        {
            Engine.RunFrame(deltaTime);
        }

        /// <summary>OnApplicationPause(paused) to every live behaviour of an active GameObject.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Component component in Engine.components.ToArray())
            {
                if (component is MonoBehaviour && Engine.IsLive(component) && component.owner.activeInHierarchy)
                {
                    Engine.Send(component, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary>The live GameObjects without a parent (not assets), in creation order.</summary>
        public static List<GameObject> SceneRoots()
        {
            return Engine.objects.FindAll(o => !o.destroyed && !o.isAsset && o.transform.parentTransform == null);
        }

        static void EndLoadScene()
        {
            Engine.loadingDepth--;
            if (Engine.loadingDepth > 0)
            {
                return;
            }
            Component[] loaded = Engine.heldForLoad.ToArray();
            Engine.heldForLoad.Clear();
            foreach (Component component in loaded)
            {
                component.held = false;
            }
            foreach (Component component in loaded)
            {
                Engine.RefreshComponent(component);
            }
        }

        sealed class Scope : IDisposable
        {
            Action onDispose;

            public Scope(Action onDispose)
            {
                this.onDispose = onDispose;
            }

            public void Dispose()
            {
                Action action = onDispose;
                onDispose = null;
                if (action != null)
                {
                    action();
                }
            }
        }
    }
}
