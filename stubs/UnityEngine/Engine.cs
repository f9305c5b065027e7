// Stand-in for the Unity engine: the player's inner loop. Keeps the live objects and components in
// creation order, sends the messages (found by name, private ones too), runs the coroutines and the
// destroys at the end of the frame. EngineHost is its face to the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        /// <summary>Components made inside EngineHost.LoadScene(), woken when it ends.</summary>
        internal static readonly List<Component> heldForLoad = new List<Component>();

        internal static int loadingDepth;
        internal static int assetsDepth;

        /// <summary>Game time as a double, so waits of whole seconds end on the frame they should.</summary>
        internal static double exactTime;

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly Type[] boolParameter = { typeof(bool) };

        // ---------------------------------------------------------------------------------------------
        // Messages

        /// <summary>Not destroyed, not a prefab asset, not waiting for the scene load or a copy to finish.</summary>
        internal static bool IsLive(Component component)
        {
            return !component.destroyed && !component.dying && !component.held && !component.owner.isAsset;
        }

        /// <summary>Sends Awake, OnEnable or OnDisable to every component of the hierarchy whose state changed.</summary>
        internal static void Refresh(GameObject root)
        {
            List<GameObject> hierarchy = new List<GameObject>();
            CollectHierarchy(root, hierarchy);
            foreach (GameObject gameObject in hierarchy)
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    RefreshComponent(component);
                }
            }
        }

        /// <summary>Awake the first time it is active in the hierarchy, then OnEnable or OnDisable as it
        /// becomes active and enabled or not. A deactivated object's coroutines stop.</summary>
        internal static void RefreshComponent(Component component)
        {
            if (!IsLive(component))
            {
                return;
            }
            if (!component.awoken && component.owner.activeInHierarchy)
            {
                component.awoken = true;
                Send(component, "Awake");
                if (!IsLive(component))
                {
                    return;
                }
            }
            bool active = component.owner.activeInHierarchy;
            Behaviour behaviour = component as Behaviour;
            bool wanted = component.awoken && active && (behaviour == null || behaviour.isEnabled);
            if (wanted && !component.enabledState)
            {
                component.enabledState = true;
                Send(component, "OnEnable");
            }
            else if (!wanted && component.enabledState)
            {
                component.enabledState = false;
                Send(component, "OnDisable");
            }
            if (!active && component is MonoBehaviour && coroutines.Count > 0)
            {
                StopCoroutines((MonoBehaviour)component);
            }
        }

        internal static void Send(Component component, string message)
        {
            Send(component, message, Type.EmptyTypes, new object[0]);
        }

        internal static void Send(Component component, string message, bool argument)
        {
            Send(component, message, boolParameter, new object[] { argument });
        }

        /// <summary>Calls the method of that name on the component, if its type has one. A message that
        /// throws is printed, as the engine logs it, and the frame goes on. A message that returns
        /// IEnumerator runs as a coroutine.</summary>
        static void Send(Component component, string message, Type[] parameters, object[] arguments)
        {
            MethodInfo method = FindMessage(component.GetType(), message, parameters);
            if (method == null)
            {
                return;
            }
            try
            {
                // Here any message that returns IEnumerator runs as a coroutine, Awake and
                // OnEnable included, whereas Unity lets only some messages, such as Start, act as
                // coroutines.
                IEnumerator routine = method.Invoke(component, arguments) as IEnumerator;
                if (routine != null && component is MonoBehaviour)
                {
                    StartCoroutine((MonoBehaviour)component, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string message, Type[] parameters)
        {
            MethodInfo method;
            if (messageCache.TryGetValue((type, message), out method))
            {
                return method;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; method == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                method = t.GetMethod(message, flags, null, parameters, null);
            }
            messageCache[(type, message)] = method;
            return method;
        }

        // ---------------------------------------------------------------------------------------------
        // Destroy

        internal static void DestroyNow(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            Component component = obj as Component;
            if (gameObject != null)
            {
                DestroyGameObject(gameObject);
            }
            else if (component is Transform)
            {
                Console.Error.WriteLine("Destroying the transform component is not permitted.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// <summary>OnDisable to the enabled components below it, OnDestroy to the woken ones, then the
        /// object leaves its parent and it and all below it equal null.</summary>
        static void DestroyGameObject(GameObject root)
        {
            if (root.dying || root.destroyed)
            {
                return;
            }
            List<GameObject> hierarchy = new List<GameObject>();
            CollectHierarchy(root, hierarchy);
            List<Component> parts = new List<Component>();
            foreach (GameObject gameObject in hierarchy)
            {
                gameObject.dying = true;
                parts.AddRange(gameObject.components);
            }
            foreach (Component component in parts)
            {
                component.dying = true;
            }
            foreach (Component component in parts)
            {
                Disable(component);
            }
            foreach (Component component in parts)
            {
                if (component.awoken)
                {
                    Send(component, "OnDestroy");
                }
            }
            Transform parent = root.transform.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(root.transform);
            }
            root.transform.parentTransform = null;
            foreach (GameObject gameObject in hierarchy)
            {
                gameObject.destroyed = true;
            }
            foreach (Component component in parts)
            {
                component.destroyed = true;
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component.dying || component.destroyed)
            {
                return;
            }
            component.dying = true;
            Disable(component);
            if (component.awoken)
            {
                Send(component, "OnDestroy");
            }
            component.owner.components.Remove(component);
            component.destroyed = true;
        }

        static void Disable(Component component)
        {
            if (component.enabledState)
            {
                component.enabledState = false;
                Send(component, "OnDisable");
            }
            if (component is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)component);
            }
        }

        internal static void CollectHierarchy(GameObject root, List<GameObject> into)
        {
            into.Add(root);
            foreach (Transform child in root.transform.children)
            {
                CollectHierarchy(child.owner, into);
            }
        }

        // ---------------------------------------------------------------------------------------------
        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.done = true;
                }
            }
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        static void Step(Coroutine coroutine)
        {
            coroutine.resumeTime = null;
            coroutine.endOfFrame = false;
            coroutine.waitOperation = null;
            coroutine.waitWWW = null;
            coroutine.waitCoroutine = null;

            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            if (coroutine.done)
            {
                return;
            }
            if (!more)
            {
                Finish(coroutine);
                return;
            }

            object yielded = coroutine.routine.Current;
            coroutine.yieldFrame = Time.frameCount;
            if (yielded is WaitForSeconds)
            {
                coroutine.resumeTime = exactTime + ((WaitForSeconds)yielded).seconds;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                coroutine.endOfFrame = true;
            }
            else if (yielded is AsyncOperation)
            {
                coroutine.waitOperation = (AsyncOperation)yielded;
            }
            else if (yielded is WWW)
            {
                coroutine.waitWWW = (WWW)yielded;
            }
            else if (yielded is Coroutine || yielded is IEnumerator)
            {
                Coroutine inner = yielded as Coroutine ?? StartCoroutine(coroutine.owner, (IEnumerator)yielded);
                if (inner != null && !inner.done)
                {
                    coroutine.waitCoroutine = inner;
                    inner.waiters.Add(coroutine);
                }
            }
        }

        /// <summary>Ends the coroutine and resumes at once those that yielded it.</summary>
        static void Finish(Coroutine coroutine)
        {
            coroutine.done = true;
            foreach (Coroutine waiter in coroutine.waiters.ToArray())
            {
                if (!waiter.done && waiter.waitCoroutine == coroutine)
                {
                    Step(waiter);
                }
            }
            coroutine.waiters.Clear();
        }

        static bool IsReady(Coroutine coroutine)
        {
            if (coroutine.done || coroutine.endOfFrame || coroutine.waitCoroutine != null || coroutine.yieldFrame >= Time.frameCount)
            {
                return false;
            }
            if (coroutine.waitOperation != null)
            {
                return coroutine.waitOperation.isDone;
            }
            if (coroutine.waitWWW != null)
            {
                return coroutine.waitWWW.isDone;
            }
            if (coroutine.resumeTime.HasValue)
            {
                return exactTime >= coroutine.resumeTime.Value - 1e-6;
            }
            return true;
        }

        // ---------------------------------------------------------------------------------------------
        // Frame

        /// <summary>Start for newly live behaviours, Update for the live ones, the coroutines, then the end
        /// of the frame: WaitForEndOfFrame, the pending destroys.</summary>
        internal static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            // The frame's step is used as given, times timeScale, with no cap, whereas Unity
            // limits deltaTime to Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            exactTime += Time.deltaTime;
            Time.time = (float)exactTime;
            Input.BeginFrame();

            Component[] present = components.ToArray();
            foreach (Component component in present)
            {
                if (component is MonoBehaviour && component.enabledState && !component.started && IsLive(component))
                {
                    component.started = true;
                    Send(component, "Start");
                }
            }
            // Start and Update are the only per-frame messages in this stub; unlike Unity,
            // FixedUpdate and LateUpdate are never sent.
            foreach (Component component in present)
            {
                if (component is MonoBehaviour && component.enabledState && component.started && IsLive(component))
                {
                    Send(component, "Update");
                }
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (IsReady(coroutine))
                {
                    Step(coroutine);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.endOfFrame)
                {
                    Step(coroutine);
                }
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] destroying = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in destroying)
                {
                    DestroyNow(obj);
                }
            }
            Input.EndFrame();

            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Forgets every object (they equal null from now on), coroutine and pending destroy.</summary>
        internal static void Clear()
        {
            // Objects are only marked destroyed here, with no OnDisable or OnDestroy, unlike Unity
            // unloading a scene, which sends both to its components.
            foreach (GameObject gameObject in objects)
            {
                gameObject.destroyed = true;
            }
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            heldForLoad.Clear();
            loadingDepth = 0;
            assetsDepth = 0;
            exactTime = 0;
        }
    }
}
