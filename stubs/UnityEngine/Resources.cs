// Stand-in for the Unity engine's Resources: TextAssets read from files under RootPath, other assets as blank placeholders named after the path.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static string RootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".tsv", ".bytes", ".xml", "" };

        static TextAsset LoadText(string path)
        {
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(RootPath, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null || systemTypeInstance == typeof(TextAsset)) return text;
            }
            if (systemTypeInstance.IsAbstract || typeof(Component).IsAssignableFrom(systemTypeInstance) || typeof(GameObject).IsAssignableFrom(systemTypeInstance)
                || !typeof(Object).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(Object))
                return null;
            // Any path gives a new blank object of the requested type even when no file exists,
            // whereas Unity returns null; GameObject and Component types always give null here.
            var placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }
}
