// Stand-in for the Unity engine's Object: identity, destroyed-is-null, Destroy, Instantiate (deep clone), finding objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        internal string m_Name = "";
        internal bool m_Destroyed;
        internal int m_Id = s_NextId++;
        internal static int NextId() => s_NextId++;

        public string name
        {
            get { return this is Component c ? (c.m_GameObject is null ? "" : c.m_GameObject.m_Name) : m_Name; }
            set { if (this is Component c) { if (!(c.m_GameObject is null)) c.m_GameObject.m_Name = value; } else m_Name = value; }
        }

        internal static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : (o is null && m_Destroyed);
        public override int GetHashCode() => m_Id;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            EngineLoop.QueueDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in GameObject.s_All)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in FindObjectsOfType(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in GameObject.s_All)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);

        public static Object Instantiate(Object original) => Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Clone(original, parent, worldPositionStays);

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo is null)
            {
                var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)Cloner.NewInstance(original.GetType());
                map0[original] = copy;
                Cloner.CopyFields(original, copy, map0);
                copy.m_Name = original.m_Name + "(Clone)";
                copy.m_Destroyed = false;
                if (copy is ScriptableObject so) EngineLoop.AwakeScriptable(so);
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Cloner.CloneHierarchy(srcGo, map, pairs);
            root.m_Name = srcGo.m_Name + "(Clone)";
            foreach (var p in pairs) Cloner.CopyFields(p.Key, p.Value, map);
            Transform rt = root.transform, st = srcGo.transform;
            if (!(parent is null))
            {
                if (worldPositionStays)
                {
                    Vector3 wp = st.position; Quaternion wr = st.rotation; Vector3 ws = st.lossyScale;
                    rt.SetParentRaw(parent);
                    rt.position = wp; rt.rotation = wr; rt.SetWorldScale(ws);
                }
                else rt.SetParentRaw(parent);
            }
            if (!(parent is null)) EngineLoop.ChildrenChanged(parent);
            EngineLoop.Activate(root);
            if (original is GameObject) return root;
            return (Object)map[original];
        }
    }

    // Copies a hierarchy the way the engine's serializer does: serialized fields deep-copied, Object references remapped.
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { }
            object o = RuntimeHelpers.GetUninitializedObject(t);
            if (o is Object u) { u.m_Id = Object.NextId(); u.m_Name = ""; }
            if (o is Behaviour b) b.m_Enabled = true;
            return o;
        }

        internal static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.m_Name, src.transform is RectTransform);
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Tag = src.m_Tag;
            go.m_Layer = src.m_Layer;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            pairs.Add(new KeyValuePair<Component, Component>(st, t));
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)NewInstance(c.GetType());
                map[c] = copy;
                go.AttachComponent(copy);
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CloneHierarchy(child.m_GameObject, map, pairs);
                cc.transform.SetParentRaw(t);
            }
            return go;
        }

        static FieldInfo[] Fields(Type t)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(t, out FieldInfo[] f)) return f;
                var list = new List<FieldInfo>();
                for (Type b = t; b != null && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour) && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(Transform); b = b.BaseType)
                {
                    bool engine = b.Assembly == s_Engine;
                    foreach (FieldInfo fi in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (fi.IsLiteral || fi.IsDefined(typeof(NonSerializedAttribute))) continue;
                        if (!engine && (fi.IsInitOnly || !(fi.IsPublic || fi.IsDefined(typeof(SerializeField))) || !Serializable(fi.FieldType))) continue;
                        list.Add(fi);
                    }
                }
                f = list.ToArray();
                s_Fields[t] = f;
                return f;
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
            return t.Assembly == s_Engine || t.IsDefined(typeof(SerializableAttribute));
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (src is Transform st) ((Transform)dst).CopyLocal(st);
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            foreach (FieldInfo fi in Fields(src.GetType())) fi.SetValue(dst, CopyValue(fi.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsPointer) return v;
            if (v is Delegate d) return RemapDelegate(d, map);
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_Engine && !HasRefFields(t)) return v;
                object box = RuntimeHelpers.GetObjectValue(v);
                foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    fi.SetValue(box, CopyValue(fi.GetValue(v), map));
                return box;
            }
            if (!Serializable(t)) return v;
            object copy = NewInstance(t);
            map[v] = copy;
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo fi in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!fi.IsLiteral) fi.SetValue(copy, CopyValue(fi.GetValue(v), map));
            return copy;
        }

        static bool HasRefFields(Type t)
        {
            foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!fi.FieldType.IsPrimitive && !fi.FieldType.IsEnum && (!fi.FieldType.IsValueType || HasRefFields(fi.FieldType))) return true;
            return false;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate np = part;
                if (part.Target is Object o && map.TryGetValue(o, out object nt))
                    np = Delegate.CreateDelegate(part.GetType(), nt, part.Method);
                result = Delegate.Combine(result, np);
            }
            return result;
        }
    }
}
