// Stand-in for small Unity engine services: SystemInfo, RemoteSettings, GUIUtility, GUIStyle, QualitySettings, Gizmos, JsonUtility, AndroidJavaClass/Object.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                try
                {
                    string path = Path.Combine(Application.persistentDataPath, "device_id");
                    if (File.Exists(path)) id = File.ReadAllText(path).Trim();
                    if (string.IsNullOrEmpty(id))
                    {
                        id = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(Application.persistentDataPath);
                        File.WriteAllText(path, id);
                    }
                }
                catch (Exception)
                {
                    using (var sha = System.Security.Cryptography.SHA1.Create())
                        id = Convert.ToHexString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
                }
                return id;
            }
        }
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;

        public static int GetInt(string key, int defaultValue) => defaultValue;
        public static float GetFloat(string key, float defaultValue) => defaultValue;
        public static bool GetBool(string key, bool defaultValue) => defaultValue;
        public static void ForceUpdate() { Updated?.Invoke(); }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class GUIStyle { }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                var m = info.Properties[i].AttributeProvider as MemberInfo;
                if (!(m is FieldInfo f) || f.IsStatic || f.IsNotSerialized) info.Properties.RemoveAt(i);
            }
            foreach (FieldInfo f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (f.GetCustomAttribute<SerializeField>() == null || f.IsNotSerialized) continue;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default(T);
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("[AndroidJava] no Java runtime here: new " + className);
        }

        protected static T Nothing<T>(string what)
        {
            Debug.Log("[AndroidJava] no Java runtime here: " + what);
            return default(T);
        }

        public void Call(string method, params object[] args) => Nothing<object>(className + "." + method);
        public T Call<T>(string method, params object[] args) => Nothing<T>(className + "." + method);
        public void CallStatic(string method, params object[] args) => Nothing<object>(className + "." + method);
        public T CallStatic<T>(string method, params object[] args) => Nothing<T>(className + "." + method);
        public T GetStatic<T>(string field) => Nothing<T>(className + "." + field);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
