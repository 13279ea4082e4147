// Part of the stand-in for the Unity engine: Debug logging to the console and to listeners.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        public static bool developerConsoleVisible { get; set; }
        public static ILogger unityLogger { get; } = new Logger();
        public static ILogger logger { get { return unityLogger; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is ignored here and in every other context overload in this class,
        /// so nothing ties the message to an object, unlike Unity's console, which highlights the
        /// context object.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, Format(format, args)); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }
        public static void LogAssertion(object message, Object context) { Write(LogType.Assert, message); }
        public static void LogAssertionFormat(string format, params object[] args) { Write(LogType.Assert, Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) return;
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, Object context) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, Format(format, args)); }

        /// <summary>
        /// DrawLine and DrawRay have empty bodies in this stub, where Unity draws the line in the
        /// editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Break does nothing here, where Unity pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }

        /// <summary>
        /// A malformed format string falls back to the raw format text here, where Unity's logging
        /// lets the FormatException escape; Logger.LogFormat below has no such catch, so it still
        /// throws.
        /// </summary>
        static string Format(string format, object[] args)
        {
            try { return string.Format(format, args); }
            catch (FormatException) { return format; }
        }

        static void Write(LogType type, object message)
        {
            Emit(type, message == null ? "Null" : message.ToString(), "");
        }

        internal static void Emit(LogType type, string text, string stackTrace)
        {
            if (Engine.LogToConsole)
            {
                string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : "[Error] ";
                Console.Out.WriteLine(prefix + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            }
            Engine.RaiseLog(type, text, stackTrace);
        }
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
        void Log(object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public Logger() { }
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        /// <summary>
        /// This Logger ignores logHandler and filterLogType and sends messages straight to
        /// Debug.Emit, while Unity's Logger drops log types that filterLogType does not allow and
        /// routes output through logHandler.
        /// </summary>
        public void Log(LogType logType, object message) { if (logEnabled) Debug.Emit(logType, message?.ToString() ?? "Null", ""); }
        public void Log(object message) { Log(LogType.Log, message); }
        public void Log(string tag, object message) { Log(LogType.Log, tag + ": " + message); }
        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag + ": " + message); }
        public void LogError(string tag, object message) { Log(LogType.Error, tag + ": " + message); }
        public void LogException(Exception exception) { if (logEnabled) Debug.LogException(exception); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { Log(logType, string.Format(format, args)); }
        public void LogException(Exception exception, Object context) { LogException(exception); }
    }
}
