// Stand-in for the Unity engine's Debug: logs go to stderr and to Application's log events; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        [ThreadStatic] static bool s_InHandler;

        public static void Log(object message) => Write(LogType.Log, message, null);
        /// <summary>
        /// The context argument is ignored here, unlike Unity, which links the message to that
        /// object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        /// <summary>
        /// Draws nothing here; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message is Object o && !o ? "null" : message.ToString();
            string prefix = type == LogType.Log || type == LogType.Exception ? "" : type == LogType.Warning ? "Warning: " : "Error: ";
            Console.Error.WriteLine(prefix + text + (stack != null ? Environment.NewLine + stack : ""));
            if (s_InHandler) return;
            s_InHandler = true;
            try { Application.RaiseLog(text, stack ?? "", type); }
            catch (Exception e) { Console.Error.WriteLine("Error in log handler: " + e); }
            finally { s_InHandler = false; }
        }
    }
}
