// Stand-in for the Unity engine's player loop: messages, coroutines, timers, destruction and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class Timed { public float at; public Action action; }

        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Timed> s_timed = new List<Timed>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<Action> s_deferred = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool s_quitRequested;

        // The game's code runs in the device's culture (an en-US phone) from the first message on.
        static EngineLoop() { CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US"); }

        internal static void Defer(Action a) { lock (s_deferred) s_deferred.Add(a); }

        // Runs frames at about 60 a second, following the real clock, until Application.Quit.
        public static void Run()
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!s_quitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                // Gaps over 0.1 s are cut to 0.1 s for every clock, so a 2 s stall moves all of
                // them, realtimeSinceStartup included, by only 0.1 s; in Unity
                // realtimeSinceStartup follows the real clock.
                Frame((float)Math.Min(now - last, 0.1));
                last = now;
                double sleep = 1.0 / 60 - (clock.Elapsed.TotalSeconds - now);
                if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
            }
            foreach (MonoBehaviour mb in Behaviours()) SendMessageTo(mb, "OnApplicationQuit");
        }

        // Runs frames of dt seconds for the given time of the game's clock (tests), or until Quit.
        public static void Run(float seconds, float dt = 1f / 60)
        {
            for (float t = 0; t < seconds && !s_quitRequested; t += dt) Frame(dt);
        }

        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.time += Time.deltaTime;

            Action[] deferred;
            lock (s_deferred) { deferred = s_deferred.ToArray(); s_deferred.Clear(); }
            foreach (Action a in deferred) Guard(a);

            RunStarts();
            // Only Update and LateUpdate are sent each frame: FixedUpdate and OnGUI never arrive
            // here, though Unity calls them.
            foreach (MonoBehaviour mb in Behaviours()) if (mb.m_started && mb.isActiveAndEnabled) SendMessageTo(mb, "Update");

            foreach (Timed t in s_timed.Where(t => t.at <= Time.time).ToArray())
            {
                s_timed.Remove(t);
                Guard(t.action);
            }
            foreach (Coroutine co in s_coroutines.ToArray()) if (!co.m_done && co.Ready()) co.Step();
            s_coroutines.RemoveAll(c => c.m_done);

            foreach (MonoBehaviour mb in Behaviours()) if (mb.m_started && mb.isActiveAndEnabled) SendMessageTo(mb, "LateUpdate");

            while (s_destroyQueue.Count > 0)
            {
                Object[] queue = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }
        }

        // Forgets every object and pending work, resets the clock and points persistent data at a folder (tests).
        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            GameObject.s_all.Clear();
            Networking.NetworkServer.Shutdown();
            s_coroutines.Clear(); s_timed.Clear(); s_destroyQueue.Clear();
            lock (s_deferred) s_deferred.Clear();
            s_quitRequested = false;
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Resources.s_cache.Clear();
            Application.s_persistentDataPath = persistentDataPath;
            PlayerPrefs.s_prefs = null;
            SceneManagement.SceneManager.s_active = new SceneManagement.Scene("boot");
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                MonoBehaviour[] pending = Behaviours().Where(mb => !mb.m_started && mb.m_awoken && mb.isActiveAndEnabled).ToArray();
                if (pending.Length == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.m_started || mb.m_destroyed) continue;
                    mb.m_started = true;
                    SendMessageTo(mb, "Start");
                }
            }
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return GameObject.s_all.ToArray().Where(g => !g.m_destroyed && !g.m_asset)
                .SelectMany(g => g.m_components.ToArray()).OfType<MonoBehaviour>().Where(mb => !mb.m_destroyed);
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
        }

        static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (s_methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            s_methods[(type, name)] = m;
            return m;
        }

        internal static object Invoke(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Sends an engine message; an IEnumerator answer (Start, OnApplicationPause) runs as a coroutine.
        internal static void SendMessageTo(object target, string name, object arg = null)
        {
            object result = Invoke(target, name, arg);
            if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
        }

        // Pause or resume of the whole app, as the device would send it.
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours().ToArray()) SendMessageTo(mb, "OnApplicationPause", paused);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_gameObject;
            if (!(c is MonoBehaviour mb) || go.m_asset || !go.activeInHierarchy) return;
            mb.m_awoken = true;
            SendMessageTo(mb, "Awake");
            if (mb.enabled && !mb.m_destroyed) SendMessageTo(mb, "OnEnable");
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (enabled && !mb.m_awoken) { mb.m_awoken = true; SendMessageTo(mb, "Awake"); }
            SendMessageTo(mb, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                if (active)
                {
                    if (!mb.m_awoken) { mb.m_awoken = true; SendMessageTo(mb, "Awake"); }
                    if (mb.enabled) SendMessageTo(mb, "OnEnable");
                }
                else
                {
                    if (mb.enabled && mb.m_awoken) SendMessageTo(mb, "OnDisable");
                    foreach (Coroutine co in s_coroutines.Where(x => x.m_owner == mb)) co.m_done = true;
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf) ActivationChanged(child.m_gameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.m_gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.m_components.ToArray()) DestroyComponent(c, active);
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                go.m_destroyed = true;
                GameObject.s_all.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, c.m_gameObject.activeInHierarchy);
                c.m_gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb && mb.m_awoken)
            {
                if (active && mb.enabled) SendMessageTo(mb, "OnDisable");
                SendMessageTo(mb, "OnDestroy");
                foreach (Coroutine co in s_coroutines.Where(x => x.m_owner == mb)) co.m_done = true;
            }
            c.m_destroyed = true;
        }
    }
}
