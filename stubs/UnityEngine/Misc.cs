// Stand-in for small Unity engine services: SystemInfo, RemoteSettings, GUIUtility, GUIStyle, QualitySettings, Gizmos, JsonUtility, AndroidJavaClass/Object.
using System;
using System.Collections.Generic;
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
            // Unlike Unity, which derives the id from the device, the stub reads a random id kept
            // in a device_id file under persistentDataPath, or creates it there. Deleting that
            // file gives a new id. On any I/O failure it falls back to the lowercase SHA-1 hex of
            // the machine name.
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

        /// <summary>
        /// Unlike Unity, no remote values are ever fetched: every getter returns the caller's
        /// default.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => defaultValue;
        public static float GetFloat(string key, float defaultValue) => defaultValue;
        public static bool GetBool(string key, bool defaultValue) => defaultValue;
        /// <summary>
        /// Unlike Unity, where Updated fires later once the server answers, this raises Updated at
        /// once on the calling thread, and no values change.
        /// </summary>
        public static void ForceUpdate() { Updated?.Invoke(); }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain in-memory string here, not the OS clipboard that Unity reads and writes, so
        /// nothing is shared with other programs.
        /// </summary>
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
        /// <summary>
        /// Both draw calls do nothing here, whereas Unity draws them in the editor's scene view.
        /// </summary>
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

    // The Android classes the game's share calls: the current activity, an intent with its extras, a file, its
    // provider's uri, and the chooser, whose start plays the OS chooser: it writes the intent's text and the file at
    // its stream uri into persistentDataPath/shared. Anything else has no Java runtime here and answers nothing.
    public class AndroidJavaObject
    {
        protected readonly string className;
        readonly object[] args;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args;
        }

        protected static T Nothing<T>(string what)
        {
            Debug.Log("[AndroidJava] no Java runtime here: " + what);
            return default(T);
        }

        public void Call(string method, params object[] args) => Call<object>(method, args);

        public T Call<T>(string method, params object[] args)
        {
            switch (className + "." + method)
            {
                case "android.content.Intent.putExtra": extras[(string)args[0]] = args[1]; return (T)(object)this;
                case "android.content.Intent.setAction":
                case "android.content.Intent.setType":
                case "android.content.Intent.addFlags": return (T)(object)this;
                case "java.io.File.exists": return (T)(object)File.Exists((string)this.args[0]);
                case "android.app.Activity.startActivity": Choose((AndroidJavaObject)((AndroidJavaObject)args[0]).extras["android.intent.extra.INTENT"]); return default(T);
            }
            return Nothing<T>(className + "." + method);
        }

        public void CallStatic(string method, params object[] args) => Nothing<object>(className + "." + method);

        public T CallStatic<T>(string method, params object[] args)
        {
            switch (className + "." + method)
            {
                case "android.support.v4.content.FileProvider.getUriForFile": return (T)(object)new AndroidJavaObject("android.net.Uri", ((AndroidJavaObject)args[2]).args[0]);
                case "android.content.Intent.createChooser":
                    var chooser = new AndroidJavaObject("android.content.Intent");
                    chooser.extras["android.intent.extra.INTENT"] = args[0];
                    return (T)(object)chooser;
            }
            return Nothing<T>(className + "." + method);
        }

        public T GetStatic<T>(string field)
        {
            switch (className + "." + field)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return (T)(object)new AndroidJavaObject("android.app.Activity");
                case "android.content.Intent.ACTION_SEND": return (T)(object)"android.intent.action.SEND";
                case "android.content.Intent.EXTRA_TEXT": return (T)(object)"android.intent.extra.TEXT";
                case "android.content.Intent.EXTRA_STREAM": return (T)(object)"android.intent.extra.STREAM";
            }
            return Nothing<T>(className + "." + field);
        }

        static void Choose(AndroidJavaObject intent)
        {
            string folder = Path.Combine(Application.persistentDataPath, "shared");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "shared.txt"), intent.extras.TryGetValue("android.intent.extra.TEXT", out object text) ? (string)text : "");
            if (intent.extras.TryGetValue("android.intent.extra.STREAM", out object uri))
            {
                string file = (string)((AndroidJavaObject)uri).args[0];
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
            Debug.Log("[AndroidJava] chooser: shared into " + folder);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
