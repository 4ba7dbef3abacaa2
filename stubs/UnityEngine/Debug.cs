// Stand-in for the game engine's logging: Debug, ILogHandler, ILogger/Logger and LogType. The
// default handler writes to the console and raises Application.logMessageReceived(Threaded).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum LogOption { None, NoStacktrace }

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
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(object message);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }

        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        public bool IsLogTypeAllowed(LogType logType)
            => logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);

        public void Log(LogType logType, object message)
        {
            if (IsLogTypeAllowed(logType))
                logHandler.LogFormat(logType, null, "{0}", Text(message));
        }

        public void Log(object message) => Log(LogType.Log, message);

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType))
                logHandler.LogFormat(logType, context, format, args);
        }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
                logHandler.LogException(exception, context);
        }

        internal static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    /// <summary>Writes to the console and raises the application's log events.</summary>
    internal class DebugLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            string trace = logType == LogType.Error || logType == LogType.Assert ? new StackTrace(3, true).ToString() : "";
            Write(logType, text, trace);
        }

        public void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        private static void Write(LogType type, string text, string trace)
        {
            if (Debug.WriteToConsole)
                Console.Error.WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, trace, type);
        }
    }

    public static class Debug
    {
        /// <summary>Stand-in switch: the host and tests may silence the console copy.</summary>
        public static bool WriteToConsole = Environment.GetEnvironmentVariable("ENGINE_QUIET") != "1";

        public static ILogger unityLogger { get; } = new Logger(new DebugLogHandler());

        /// <summary>
        /// Settable here and false unless set, unlike Unity, where Debug.isDebugBuild is read-only
        /// and reports whether the build is a development build.
        /// </summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => unityLogger.LogFormat(LogType.Log, context, "{0}", Logger.Text(message));
        public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, null, format, args);
        public static void LogFormat(Object context, string format, params object[] args) => unityLogger.LogFormat(LogType.Log, context, format, args);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => unityLogger.LogFormat(LogType.Warning, context, "{0}", Logger.Text(message));
        public static void LogWarningFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Warning, null, format, args);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => unityLogger.LogFormat(LogType.Error, context, "{0}", Logger.Text(message));
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Error, null, format, args);
        public static void LogException(Exception exception) => unityLogger.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => unityLogger.LogException(exception, context);
        public static void LogAssertion(object message) => unityLogger.Log(LogType.Assert, message);

        /// <summary>
        /// Always checks and logs in this stub, unlike Unity, whose Debug.Assert calls are compiled
        /// only when the UNITY_ASSERTIONS symbol is defined.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
                unityLogger.Log(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                unityLogger.Log(LogType.Assert, message);
        }

        /// <summary>
        /// All four draw nothing in this stub, unlike Unity, which draws the line or ray in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }
}
