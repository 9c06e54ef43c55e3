// Stand-in for the Unity engine's player loop: the host registers scenes and steps frames; life-cycle messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class SceneEntry { public string name; public Action build; }
        class PendingLoad { public int index; public LoadSceneMode mode; public AsyncOperation op; }

        static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Component> s_PendingAwake = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();
        static bool s_InStep;
        static int s_Building;

        public static bool QuitRequested { get; set; }

        public static void RegisterScene(string name, Action build) => s_Scenes.Add(new SceneEntry { name = name, build = build });

        public static void Step()
        {
            if (s_InStep) throw new InvalidOperationException("EngineLoop.Step is not re-entrant");
            s_InStep = true;
            try
            {
                Time.Advance();
                ProcessLoads();
                FlushAwake();
                RunStarts();
                Physics.ProcessTriggers();
                // No FixedUpdate phase runs here; Unity calls FixedUpdate on a fixed timestep
                // before Update.
                RunPhase(l => l.update);
                Coroutines.RunFrame();
                RunPhase(l => l.lateUpdate);
                Coroutines.RunEndOfFrame();
                ProcessDestroys();
                s_All().RemoveAll(g => g.m_Destroyed);
                s_Components.RemoveAll(c => c.m_Destroyed);
                // PlayerPrefs are written every step here; by default Unity writes them only on an
                // explicit Save or when the application quits.
                PlayerPrefs.Save();
            }
            finally { s_InStep = false; }
            Input.EndFrame();
            // While a web request is out, frames take a player's real 1/60 s, so answers arrive within the frames they would in play.
            if (UnityEngine.Networking.UnityWebRequest.inFlight > 0) System.Threading.Thread.Sleep(16);
        }

        public static void SendApplicationPause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }

        public static void SendApplicationFocus(bool focus) => SendToAll("OnApplicationFocus", focus);

        public static void Reset()
        {
            foreach (GameObject go in s_All()) go.m_Destroyed = true;
            foreach (Component c in s_Components) c.m_Destroyed = true;
            s_All().Clear();
            s_Components.Clear();
            s_PendingAwake.Clear();
            s_PendingDestroy.Clear();
            s_PendingLoads.Clear();
            s_Scenes.Clear();
            s_Building = 0;
            Coroutines.Reset();
            Time.Reset();
            PlayerPrefs.ClearCache();
            Application.OpenedURLs.Clear();
            Networking.UnityWebRequest.routes.Clear();
            QuitRequested = false;
            Input.Reset();
        }

        static List<GameObject> s_All() => GameObject.s_All;

        // ---- scenes ----
        internal static int SceneIndex(int index) => index >= 0 && index < s_Scenes.Count ? index : -1;

        internal static void RequestLoad(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (index < 0) { Debug.LogError("Scene couldn't be loaded because it has not been added to the build settings."); return; }
            // Outside a step the scene is built at once, unlike Unity, where LoadScene completes
            // only in the next frame.
            if (!s_InStep) { LoadNow(index, mode); op?.Finish(); return; }
            s_PendingLoads.Add(new PendingLoad { index = index, mode = mode, op = op });
        }

        static void ProcessLoads()
        {
            PendingLoad[] loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (PendingLoad p in loads) { LoadNow(p.index, p.mode); p.op?.Finish(); }
        }

        static void LoadNow(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in s_All().ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent is null && !go.m_DontDestroy) DestroyNow(go);
            Time.LevelLoaded();
            s_Building++;
            try { s_Scenes[index].build(); }
            finally { s_Building--; }
        }

        // ---- life cycle ----
        internal static void Register(Component c)
        {
            c.m_Life = Life.For(c.GetType());
            s_Components.Add(c);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.m_GameObject.activeInHierarchy) return;
            if (s_Building > 0) s_PendingAwake.Add(c); else Awaken(c);
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_Enabled;

        static void Awaken(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(c, c.m_Life.awake, null);
            }
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (IsEnabled(c) && !c.m_EnabledState)
            {
                c.m_EnabledState = true;
                Messages.Call(c, c.m_Life.onEnable, null);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) return;
                if (s_Building > 0) s_PendingAwake.Add(c); else Awaken(c);
            }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) Activate(ch.m_GameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_EnabledState) { c.m_EnabledState = false; Messages.Call(c, c.m_Life.onDisable, null); }
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) Deactivate(ch.m_GameObject);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.m_EnabledState) return;
            b.m_EnabledState = true;
            Messages.Call(b, b.m_Life.onEnable, null);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_EnabledState) return;
            b.m_EnabledState = false;
            Messages.Call(b, b.m_Life.onDisable, null);
        }

        internal static void ChildrenChanged(Transform parent)
        {
            GameObject go = parent.m_GameObject;
            if (go is null || go.m_Destroyed || s_Building > 0 || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c.m_Awoken && !c.m_Destroyed) Messages.Call(c, c.m_Life.childrenChanged, null);
        }

        internal static void AwakeScriptable(ScriptableObject so)
        {
            MethodInfo a = Messages.Find(so.GetType(), "Awake", false), e = Messages.Find(so.GetType(), "OnEnable", false);
            Messages.Call(so, a, null);
            Messages.Call(so, e, null);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_Awoken || !c.m_GameObject.activeInHierarchy) continue;
                Messages.Call(c, Messages.Find(c.GetType(), message, arg != null), arg);
            }
        }

        static void FlushAwake()
        {
            while (s_PendingAwake.Count > 0)
            {
                Component[] list = s_PendingAwake.ToArray();
                s_PendingAwake.Clear();
                foreach (Component c in list)
                    if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy) Awaken(c);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (Component c in s_Components.ToArray())
                {
                    if (c.m_Started || !c.m_Awoken || c.m_Destroyed || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy) continue;
                    c.m_Started = true;
                    any = true;
                    object r = Messages.Call(c, c.m_Life.start, null);
                    if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e, null);
                }
                FlushAwake();
                if (!any) break;
            }
        }

        static void RunPhase(Func<Life, MethodInfo> pick)
        {
            foreach (Component c in s_Components.ToArray())
            {
                MethodInfo m = pick(c.m_Life);
                if (m == null || !c.m_Started || c.m_Destroyed || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy) continue;
                Messages.Call(c, m, null);
            }
        }

        // ---- destroying ----
        internal static void QueueDestroy(Object obj, double due) => s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, due));

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 8 && s_PendingDestroy.Count > 0; guard++)
            {
                var due = s_PendingDestroy.FindAll(p => p.Value <= Time.s_Time + 1e-6);
                if (due.Count == 0) break;
                s_PendingDestroy.RemoveAll(p => p.Value <= Time.s_Time + 1e-6);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyGameObject(c.m_GameObject); return; }
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) Messages.Call(obj, Messages.Find(obj.GetType(), "OnDestroy", false), null);
                obj.m_Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_EnabledState) { c.m_EnabledState = false; Messages.Call(c, c.m_Life.onDisable, null); }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray()) DestroyComponent(c);
                g.m_Destroyed = true;
            }
            Transform parent = go.m_Transform.m_Parent;
            go.m_Transform.SetParentRaw(null);
            if (!(parent is null)) ChildrenChanged(parent);
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) Collect(ch.m_GameObject, list);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c.m_EnabledState) { c.m_EnabledState = false; Messages.Call(c, c.m_Life.onDisable, null); }
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Coroutines.CancelInvoke(mb); }
            if (c.m_Awoken) Messages.Call(c, c.m_Life.onDestroy, null);
            c.m_Destroyed = true;
        }
    }

    // Per-type life-cycle methods, found once by reflection (private ones too).
    internal sealed class Life
    {
        static readonly Dictionary<Type, Life> s_Cache = new Dictionary<Type, Life>();
        internal MethodInfo awake, onEnable, start, update, lateUpdate, onDisable, onDestroy, childrenChanged;

        internal static Life For(Type t)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(t, out Life l)) return l;
                l = new Life
                {
                    awake = Messages.Find(t, "Awake", false),
                    onEnable = Messages.Find(t, "OnEnable", false),
                    start = Messages.Find(t, "Start", false),
                    update = Messages.Find(t, "Update", false),
                    lateUpdate = Messages.Find(t, "LateUpdate", false),
                    onDisable = Messages.Find(t, "OnDisable", false),
                    onDestroy = Messages.Find(t, "OnDestroy", false),
                    childrenChanged = Messages.Find(t, "OnTransformChildrenChanged", false),
                };
                s_Cache[t] = l;
                return l;
            }
        }
    }

    // Message delivery by method name (SendMessage, Invoke, StartCoroutine(string), life-cycle calls).
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Cache = new Dictionary<(Type, string, bool), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name) => Find(type, name, false);

        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out MethodInfo m)) return m;
                MethodInfo zero = null, one = null;
                for (Type t = type; t != null && t != typeof(object) && zero == null && one == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(Flags))
                    {
                        if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                        int n = mi.GetParameters().Length;
                        if (n == 0 && zero == null) zero = mi; else if (n == 1 && one == null) one = mi;
                    }
                m = withArg ? one ?? zero : zero ?? one;
                s_Cache[key] = m;
                return m;
            }
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            if (m == null) return null;
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static bool SendTo(GameObject go, string name, object value)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = Find(c.GetType(), name, value != null);
                if (m == null) continue;
                got = true;
                Call(c, m, value);
            }
            return got;
        }

        internal static void NoReceiver(GameObject go, string name) =>
            Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
    }
}
