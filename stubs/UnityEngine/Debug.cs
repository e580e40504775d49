// Stand-in for the engine's Debug: log lines go to the console (and to registered log callbacks); drawing does nothing.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);

        /// <summary>Pauses the editor; there is no editor here, so it is only logged.</summary>
        public static void Break() => Write(LogType.Log, "Debug.Break", null);

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = type == LogType.Log ? text : type + ": " + text;
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) line += Environment.NewLine + stackTrace;
            if (type == LogType.Log) Console.Out.WriteLine(line); else Console.Error.WriteLine(line);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}
