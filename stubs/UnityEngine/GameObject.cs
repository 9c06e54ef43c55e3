// Stand-in for the Unity engine's GameObject: components, activation, tags/layers, finding, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        internal string m_Tag = "Untagged";
        internal int m_Layer;

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            m_Name = name;
            AttachComponent(rect ? new RectTransform() : new Transform());
            s_All.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }
        /// <summary>
        /// Any string is taken as a tag here, and null becomes Untagged; Unity rejects a tag that
        /// is not defined in the Tag Manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        /// <summary>
        /// Any int is stored here; Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            if (!value && was) { m_ActiveSelf = false; EngineLoop.Deactivate(this); return; }
            m_ActiveSelf = value;
            if (value && activeInHierarchy) EngineLoop.Activate(this);
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t) m_Transform = t;
            m_Components.Add(c);
            EngineLoop.Register(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return null;
            if (type == typeof(RectTransform))
            {
                if (m_Transform is RectTransform r) return r;
                var rt = new RectTransform();
                rt.m_GameObject = this;
                m_Transform.ReplaceWith(rt);
                m_Components[m_Components.IndexOf(m_Transform)] = rt;
                m_Transform = rt;
                return rt;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Cloner.NewInstance(type);
            AttachComponent(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            // As in Unity, the object it is called on is searched even when inactive; its children only when active.
            if (!m_Destroyed) foreach (Component c in m_Components) if (!c.m_Destroyed && c is T self) return self;
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Component c in GetComponentsInChildren<Component>(includeInactive)) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        static bool Collect<T>(GameObject go, bool includeInactive, List<T> list, bool first)
        {
            if (go.m_Destroyed || !includeInactive && !go.activeInHierarchy) return false;
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T t) { list.Add(t); if (first) return true; }
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (Collect(ch.m_GameObject, includeInactive, list, first) && first) return true;
            return false;
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = Messages.SendTo(this, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Messages.NoReceiver(this, methodName);
        }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            for (Transform t = m_Transform; !(t is null); t = t.m_Parent) got |= Messages.SendTo(t.m_GameObject, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Messages.NoReceiver(this, methodName);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool got = Broadcast(this, methodName, parameter);
            if (!got && options == SendMessageOptions.RequireReceiver) Messages.NoReceiver(this, methodName);
        }
        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return false;
            bool got = Messages.SendTo(go, methodName, parameter);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) got |= Broadcast(ch.m_GameObject, methodName, parameter);
            return got;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in s_All)
            {
                if (go.m_Destroyed || !go.activeInHierarchy || go.m_Name != path[path.Length - 1]) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.m_Parent; ok = !(t is null) && t.m_GameObject.m_Name == path[i]; }
                if (ok && (!name.StartsWith("/") || t.m_Parent is null)) return go;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag simply finds nothing here; Unity throws for it.
            foreach (GameObject go in s_All) if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }
}
