using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Brarario.Logging
{
    /// <summary>
    /// Flags in severity order: the types up to Exception are errors, the later ones are not.
    /// </summary>
    [Flags]
    public enum LogType
    {
        ExcPropagated = 0x1,
        Error = 0x2,
        Exception = 0x4,
        Warning = 0x8,
        Info = 0x10,
        InfoDebug = 0x80,
    }

    public class LogEntry
    {
        public readonly LogType Type;
        public readonly string Message;
        public readonly string StackTrace;
        public readonly Exception Exception;
        public readonly DateTime Time;

        public LogEntry(LogType type, string message, string stackTrace, Exception exception = null)
        {
            Type = type;
            Message = message;
            StackTrace = stackTrace;
            Exception = exception;
            Time = DateTime.Now;
        }

        /// <summary>
        /// One entry as text: time, type and message, then the exception and at most the given
        /// number of stack trace lines.
        /// </summary>
        public string ToString(int maxStackTraceLines, bool omitTime, bool omitType)
        {
            StringBuilder sb = new StringBuilder();
            if (!omitTime)
                sb.Append(Time.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(' ');
            if (!omitType)
                sb.Append('[').Append(Type).Append("] ");
            sb.Append(Message);
            if (Exception != null)
                sb.AppendLine().Append(Exception.GetType().Name).Append(": ").Append(Exception.Message);
            string stackTrace = StackTrace ?? Exception?.StackTrace;
            if (!string.IsNullOrEmpty(stackTrace))
            {
                foreach (string line in stackTrace.Split('\n').Where(x => x.Trim().Length > 0).Take(maxStackTraceLines))
                    sb.AppendLine().Append(line.TrimEnd());
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// The game's log: each call raises LogReceived, to which the file and Graylog loggers listen.
    /// </summary>
    public static class Log
    {
        public static event Action<LogEntry> LogReceived;

        public static void Info(string message) => Custom(LogType.Info, message, null);

        public static void InfoDebug(string message) => Custom(LogType.InfoDebug, message, null);

        public static void Error(string message) => Custom(LogType.Error, message, new StackTrace(1, true).ToString());

        public static void Exception(Exception ex, string message = null)
        {
            LogReceived?.Invoke(new LogEntry(LogType.Exception, message ?? ex.Message, null, ex));
        }

        public static void Custom(LogType type, string message, string stackTrace)
        {
            LogReceived?.Invoke(new LogEntry(type, message, stackTrace));
        }
    }
}
