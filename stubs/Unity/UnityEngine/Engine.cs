// Stand-in for the Unity player loop (the engine can't be had here). Not a Unity class: the console
// Player and the tests drive it. It holds every live object, sends the script messages, runs coroutines,
// Invoke, awaited continuations and deferred Destroy, and loads scenes through builders registered by name.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingAwake = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<(Object target, float time)> s_Destroys = new List<(Object, float)>();
        private static readonly List<(AsyncOperation op, Action run)> s_SceneOps = new List<(AsyncOperation, Action)>();
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly MainThreadContext s_Context = new MainThreadContext();
        private static SceneData s_Building;

        /// <summary>Exceptions thrown by script messages and coroutines (Unity logs them and goes on).</summary>
        public static readonly List<Exception> UnhandledExceptions = new List<Exception>();

        /// <summary>Set once Application.Quit has been agreed to; the Player ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        #region Player API
        /// <summary>Registers the builder that creates a scene's objects when it is loaded.</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            s_Builders[sceneName] = build;
        }

        /// <summary>Runs one frame: scene loads, Start, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy.</summary>
        public static void Step(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(s_Context);
            // Unity caps each frame's deltaTime, and so the growth of Time.time, at
            // Time.maximumDeltaTime; here the given value is taken whole, so one large step also
            // makes every Invoke and delayed Destroy within that span due in this frame.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            foreach (var op in s_SceneOps.ToList())
            {
                s_SceneOps.Remove(op);
                op.run();
                op.op.Complete();
                ResumeWaiting(c => c.m_WaitingOn == op.op);
            }

            foreach (MonoBehaviour mb in s_Behaviours.ToList())
            {
                if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    if (SendMessage(mb, "Start") is IEnumerator routine)
                        StartCoroutine(mb, routine);
                }
            }
            SendToStarted("Update");
            s_Context.RunPosted();
            ResumeWaiting(c => c.IsReady());
            foreach (var invoke in s_Invokes.Where(i => i.time <= Time.time).ToList())
            {
                s_Invokes.Remove(invoke);
                if (invoke.target != null)
                    SendMessage(invoke.target, invoke.method);
            }
            SendToStarted("LateUpdate");
            ResumeWaiting(c => c.m_Kind == Coroutine.Wait.EndOfFrame);

            foreach (var destroy in s_Destroys.Where(d => d.time <= Time.time).ToList())
            {
                s_Destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
            Input.EndFrame();
        }

        /// <summary>Destroys every object and forgets all state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(s_Context);
            foreach (GameObject go in s_Objects.ToList())
            {
                if (go.transform.parent == null)
                    DestroyNow(go);
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingAwake.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_SceneOps.Clear();
            s_Builders.Clear();
            UnhandledExceptions.Clear();
            SceneData.ResetAll();
            QuitRequested = false;
            Time.time = 0f;
            Time.frameCount = 0;
            Screen.SetResolution(1920, 1080, true);
            Input.Reset();
            Application.ResetQuitHandlers();
        }
        #endregion

        #region Objects
        internal static IReadOnlyList<GameObject> AllGameObjects()
        {
            return s_Objects;
        }

        internal static SceneData SceneForNewObjects
        {
            get { return s_Building ?? SceneData.Active; }
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            s_Objects.Remove(go);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb))
                return;
            s_Behaviours.Add(mb);
            if (s_Building != null)
                s_PendingAwake.Add(mb);
            else if (mb.gameObject.activeInHierarchy)
            {
                Awake(mb);
            }
        }

        internal static void ActivateNewHierarchy(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                s_Behaviours.Add(mb);
                if (s_Building != null)
                    s_PendingAwake.Add(mb);
                else if (mb.gameObject.activeInHierarchy)
                    Awake(mb);
            }
        }

        private static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            SendMessage(mb, "Awake");
            if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy && !mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = true;
                SendMessage(mb, "OnEnable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
                return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!s_Behaviours.Contains(mb) || s_PendingAwake.Contains(mb))
                    continue;
                if (now && mb.gameObject.activeInHierarchy)
                {
                    if (!mb.m_Awoken)
                        Awake(mb);
                    else
                        OnEnabledChanged(mb);
                }
                else if (!now && mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    SendMessage(mb, "OnDisable");
                    StopAllCoroutines(mb);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_Awoken || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.m_Enabled && !mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = true;
                SendMessage(mb, "OnEnable");
            }
            else if (!mb.m_Enabled && mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                SendMessage(mb, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed || obj.m_Destroying)
                return;
            obj.m_Destroying = true;
            obj.OnDestroyInternal();
            obj.m_Destroyed = true;
        }

        internal static void OnComponentDestroyed(Component c)
        {
            if (!(c is MonoBehaviour mb))
                return;
            if (mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                SendMessage(mb, "OnDisable");
            }
            if (mb.m_Awoken)
                SendMessage(mb, "OnDestroy");
            StopAllCoroutines(mb);
            s_Invokes.RemoveAll(i => i.target == mb);
            s_Behaviours.Remove(mb);
            s_PendingAwake.Remove(mb);
        }

        #endregion

        #region Messages
        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    SendMessage(mb, message);
            }
        }

        private static object SendMessage(MonoBehaviour target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (!s_Messages.TryGetValue(type, out var messages))
                s_Messages[type] = messages = new Dictionary<string, MethodInfo>();
            if (!messages.TryGetValue(message, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[message] = method;
            }
            return method;
        }

        internal static void LogException(Exception e)
        {
            UnhandledExceptions.Add(e);
            Debug.LogException(e);
        }
        #endregion

        #region Coroutines, Invoke and awaits
        /// <summary>As Unity's main-thread context: awaited continuations run during the next frame.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            /// <summary>
            /// Only Post is queued; Send is not overridden, so the base class runs the callback at
            /// once on the calling thread, whereas Unity's context makes a call from another thread
            /// wait for the main thread to run it.
            /// </summary>
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> m_Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                m_Posted.Enqueue((d, state));
            }

            internal void RunPosted()
            {
                for (int n = m_Posted.Count; n > 0 && m_Posted.TryDequeue(out var item); n--)
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Root == routine).ToList())
                c.Stop();
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner).ToList())
                c.Stop();
        }

        private static void ResumeWaiting(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
            {
                if (c.m_Done)
                    continue;
                if (c.m_Owner == null)
                    c.Stop();
                else if (ready(c))
                    c.Advance();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float time)
        {
            s_Invokes.Add((target, method, Time.time + time));
        }

        #endregion

        #region Scenes
        internal static AsyncOperation QueueSceneOperation(Action run)
        {
            var op = new AsyncOperation();
            s_SceneOps.Add((op, run));
            return op;
        }

        internal static bool HasScene(string sceneName)
        {
            return s_Builders.ContainsKey(sceneName);
        }

        internal static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in SceneData.Loaded.ToList())
                {
                    if (loaded != SceneData.DontDestroyOnLoad)
                        UnloadScene(loaded);
                }
            }
            var scene = new SceneData(sceneName);
            if (mode == LoadSceneMode.Single || SceneData.Active == null)
                SceneData.Active = scene;
            s_Building = scene;
            try
            {
                s_Builders[sceneName]();
                for (int i = 0; i < s_PendingAwake.Count; i++)
                    SceneWiring.Wire(s_PendingAwake[i]);
            }
            finally
            {
                s_Building = null;
            }
            foreach (MonoBehaviour mb in s_PendingAwake.ToList())
            {
                s_PendingAwake.Remove(mb);
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                    Awake(mb);
            }
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (GameObject go in s_Objects.Where(o => o.m_Scene == scene && o.transform.parent == null).ToList())
                DestroyNow(go);
            scene.isLoaded = false;
            if (SceneData.Active == scene)
                SceneData.Active = null;
        }
        #endregion
    }
}
