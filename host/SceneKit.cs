// Building blocks of the host's scenes: objects, UI, panels, buttons, and the engine's serialization defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Builds scene objects and tracks the parentless ones until Finish fills their components'
    /// unset serialized fields.
    /// </summary>
    public static class Kit
    {
        /// <summary>
        /// Parentless objects made since the last Finish; Finish walks their trees and then empties
        /// the list.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>
        /// The two assemblies let reflection tell the game's own types from the engine's.
        /// </summary>
        static readonly Assembly game = typeof(GameController).Assembly;
        static readonly Assembly engine = typeof(Object).Assembly;

        // Fields a scene leaves empty on purpose (null means "not there" to the code).
        public static readonly HashSet<string> keepNull = new HashSet<string>
        {
            "MenuController.flightCursor", "VendingItemController.lastItemViewed", "CharacterSelectionController.lastItemViewed",
            "GameController.shareControllerInstance", "HeadDisplayRenderer.headPrefab",
        };

        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            Place(go, parent, active);
            return go;
        }

        public static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            Place(go, parent, active);
            return go;
        }

        /// <summary>
        /// SetParent with false keeps the local transform; only parentless objects enter roots,
        /// since children are reached through their roots. Deactivation comes after parenting.
        /// </summary>
        static void Place(GameObject go, Transform parent, bool active)
        {
            if (parent != null) go.transform.SetParent(parent, false);
            else roots.Add(go);
            if (!active) go.SetActive(false);
        }

        public static T Make<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();

        public static T MakeUi<T>(string name, Transform parent) where T : Component => Ui(name, parent).AddComponent<T>();

        /// <summary>
        /// Resources.Load returns null for a missing name.
        /// </summary>
        public static T Art<T>(string name) where T : Object => Resources.Load<T>(name);

        public static Text Label(Transform parent, string name, string text = "")
        {
            var t = MakeUi<Text>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>
        /// A Text with no text of its own, plus a LocalizedUIText holding the key.
        /// </summary>
        public static LocalizedUIText Localized(Transform parent, string name, string key)
        {
            var t = Label(parent, name);
            var l = t.gameObject.AddComponent<LocalizedUIText>();
            l.key = key;
            return l;
        }

        public static Button Btn(Transform parent, string name, UnityAction onClick)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            // A null action gives a button with no listener.
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        // A panel the PanelHelper moves by name: inactive until shown.
        public static PanelMover Panel(Transform canvas, string name)
        {
            var go = Ui(name, canvas, false);
            return go.AddComponent<PanelMover>();
        }

        /// <summary>
        /// Linear from 'from' at time 0 to 'to' at time 1; Curve(1, 1) is flat.
        /// </summary>
        public static AnimationCurve Curve(float from, float to) => AnimationCurve.Linear(0f, from, 1f, to);

        // The engine deserializes a scene with no null arrays, lists, strings or serializable classes; art the
        // scene leaves unset gets a blank placeholder, components a child holding one.
        public static void Finish()
        {
            // Whole trees are collected before any field is filled, so holders that Default
            // creates during filling are not visited themselves.
            var all = new List<GameObject>();
            foreach (GameObject r in roots) if (r != null) Collect(r.transform, all);
            roots.Clear();
            foreach (GameObject go in all)
                foreach (Component c in go.GetComponents<Component>())
                    if (c != null && c.GetType().Assembly == game) Serialize(c, c.GetType().Name, 0);
        }

        static void Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), all);
        }

        /// <summary>
        /// Walks the type and its base types while they stay in the game assembly, reading the
        /// fields each level declares.
        /// </summary>
        static void Serialize(object target, string typeName, int depth)
        {
            var component = target as Component;
            for (Type t = target.GetType(); t != null && t.Assembly == game; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skips readonly and [NonSerialized] fields and private fields without
                    // [SerializeField]; public fields and [SerializeField] ones are filled.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    // Matched by both the component's type name and the declaring type's name, as
                    // in "MenuController.flightCursor".
                    if (keepNull.Contains(typeName + "." + f.Name) || keepNull.Contains(t.Name + "." + f.Name)) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(target);
                    // A destroyed engine object compares equal to null, so it counts as unset; set
                    // serializable game classes are filled in turn, down to depth 3.
                    if (v != null && !(v is Object o && o == null))
                    {
                        if (depth < 3 && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute)) && ft.Assembly == game) Serialize(v, ft.Name, depth + 1);
                        continue;
                    }
                    // When Default returns null the field is left as it is.
                    object value = Default(ft, f.Name, component);
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// The order of the tests matters: strings, arrays, lists and curves first, then the game's
        /// serializable classes, then engine object types.
        /// </summary>
        static object Default(Type ft, string name, Component owner)
        {
            if (ft == typeof(string)) return "";
            // An empty array of the field's element type.
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft == typeof(AnimationCurve)) return Curve(1f, 1f);
            if (!typeof(Object).IsAssignableFrom(ft))
            {
                if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute)) && ft.Assembly == game)
                {
                    // Uses the parameterless constructor when there is one; otherwise the object
                    // is made uninitialized, skipping constructors and field initializers, and is
                    // then filled at depth 1.
                    object o = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(ft, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft);
                    Serialize(o, ft.Name, 1);
                    return o;
                }
                return null;
            }
            // Types outside the engine assembly and abstract engine types other than Texture stay
            // null.
            if (ft.Assembly != engine || ft.IsAbstract && ft != typeof(Texture)) return null;
            // Loaded as a Texture2D named after the field; null when Resources has none.
            if (ft == typeof(Texture)) return Art<Texture2D>(name);
            // A 256x256 render texture with a 16-bit depth buffer, named after the field.
            if (ft == typeof(RenderTexture)) return new RenderTexture(256, 256, 16) { name = name };
            if (ft == typeof(GameObject))
                return owner == null ? null : Go(name, owner.transform, false);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                // Camera fields whose name contains "main" in any case, such as mainCamera, stay
                // null.
                if (owner == null || ft == typeof(Camera) && name.ToLower().Contains("main")) return null;
                // RectTransform, Graphic and Selectable types get a UI holder with a
                // RectTransform.
                bool ui = typeof(RectTransform).IsAssignableFrom(ft) || typeof(Graphic).IsAssignableFrom(ft) || typeof(Selectable).IsAssignableFrom(ft);
                var holder = ui ? Ui(name, owner.transform) : Go(name, owner.transform);
                // Transform fields get the holder's own transform instead of a new component.
                if (ft == typeof(Transform) || ft == typeof(RectTransform)) return holder.transform;
                return holder.AddComponent(ft);
            }
            // Any other engine type with a parameterless constructor is loaded from Resources by
            // the field's name; types without one stay null.
            return ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Resources.Load(name, ft) : null;
        }
    }
}
