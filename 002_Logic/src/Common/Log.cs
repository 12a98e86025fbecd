/*
 * Static log that fans each message out to consumers. The short methods (d, i, w, e, wtf) and the
 * TypeLog instances from LogManager.GetLogger format the text and call Write. Write drops messages
 * below MinSeverity, takes the current consumer array, and passes each consumer the text, the
 * severity and a stack that starts at the first frame outside the logging classes. The consumer
 * list is changed only under a lock, and every change publishes a new array. Write and IsActive
 * read that array without locking, so a consumer added or removed during a call affects only later
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

/// <summary>
/// The game log. Each message goes to every registered consumer (UnityLogConsumer,
/// Common.LogConsumers.SyslogConsumer…) with its severity and the caller's stack. The text is
/// string.Format(format, args); a format that does not fit its arguments is passed on as it is.
/// </summary>
public static class Log
{
    /// <summary>
    /// The order matters: Write compares severities with &lt;, so DEBUG is lowest and FATAL
    /// highest.
    /// </summary>
    public enum Severity
    {
        DEBUG,
        INFO,
        WARNING,
        ERROR,
        FATAL
    }

    public interface ILogConsumer
    {
        /// <summary>An optional consumer alone does not make the log active.</summary>
        bool IsOptional { get; }
        /// <summary>
        /// Called on the thread that logged. All consumers of one message get the same StackTrace
        /// instance.
        /// </summary>
        void Message(string text, Severity severity, StackTrace stack);
    }

    /// <summary>A named log (Common.Logger.Logger): messages go to Log with the name in front.</summary>
    public interface ILog
    {
        void Debug(object message);
        void Info(object message);
        void Warn(object message);
        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, params object[] args);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
    }

    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            // A new instance on every call; a null type gives messages with no prefix.
            return new TypeLog(type);
        }
    }

    public static class Config
    {
        public static class XmlConfigurator
        {
            /// <summary>
            /// Reads &lt;root&gt;&lt;level value="DEBUG|INFO|WARN|ERROR|FATAL"/&gt;&lt;/root&gt;:
            /// messages below that level are dropped. A missing element or value changes nothing.
            /// </summary>
            public static void Configure(XmlElement element)
            {
                if (element == null)
                    return;
                // Looks for "root/level" below the element first, then for "level" directly, so
                // either the enclosing element or root itself may be passed.
                XmlElement level = element.SelectSingleNode("root/level") as XmlElement ?? element.SelectSingleNode("level") as XmlElement;
                if (level == null)
                    return;
                // A missing attribute reads as an empty string, and that, like any unlisted value,
                // matches no case and leaves MinSeverity unchanged; "ALL" counts as DEBUG.
                switch (level.GetAttribute("value").ToUpperInvariant())
                {
                    case "ALL":
                    case "DEBUG": MinSeverity = Severity.DEBUG; break;
                    case "INFO": MinSeverity = Severity.INFO; break;
                    case "WARN": MinSeverity = Severity.WARNING; break;
                    case "ERROR": MinSeverity = Severity.ERROR; break;
                    case "FATAL": MinSeverity = Severity.FATAL; break;
                }
            }
        }
    }

    private sealed class TypeLog : ILog
    {
        private readonly string mPrefix;

        public TypeLog(Type type)
        {
            // A type named Battle gives the prefix "Battle: ".
            mPrefix = type != null ? type.Name + ": " : string.Empty;
        }

        public void Debug(object message) { Write(Severity.DEBUG, mPrefix + message); }
        public void Info(object message) { Write(Severity.INFO, mPrefix + message); }
        public void Warn(object message) { Write(Severity.WARNING, mPrefix + message); }
        public void Error(object message) { Write(Severity.ERROR, mPrefix + message); }
        /// <summary>
        /// The exception's ToString follows on a new line; a null exception adds only the line
        /// break.
        /// </summary>
        public void Error(object message, Exception exception) { Write(Severity.ERROR, mPrefix + message + "\n" + exception); }
        public void ErrorFormat(string format, params object[] args) { Write(Severity.ERROR, mPrefix + Format(format, args)); }
        public void Fatal(object message) { Write(Severity.FATAL, mPrefix + message); }
        public void Fatal(object message, Exception exception) { Write(Severity.FATAL, mPrefix + message + "\n" + exception); }
    }

    /// <summary>
    /// Changed only while locked on itself; readers use mSnapshot instead.
    /// </summary>
    private static readonly List<ILogConsumer> mConsumers = new List<ILogConsumer>();
    /// <summary>
    /// Starts as an empty array and is always replaced by a fresh ToArray, never set to null, so
    /// readers need no null check.
    /// </summary>
    private static ILogConsumer[] mSnapshot = new ILogConsumer[0];

    /// <summary>Messages below this severity are dropped.</summary>
    public static Severity MinSeverity = Severity.DEBUG;

    /// <summary>True while a consumer that is not optional is registered.</summary>
    public static bool IsActive
    {
        get
        {
            // Reads the snapshot without the lock, so the answer can lag a concurrent change.
            foreach (ILogConsumer c in mSnapshot)
                if (!c.IsOptional)
                    return true;
            return false;
        }
    }

    /// <summary>With <paramref name="replaceSameType"/>, consumers of the same type are removed first.</summary>
    public static void AddConsumer(ILogConsumer consumer, bool replaceSameType)
    {
        // Null is ignored.
        if (consumer == null)
            return;
        lock (mConsumers)
        {
            if (replaceSameType)
                mConsumers.RemoveAll(c => c.GetType() == consumer.GetType());
            mConsumers.Add(consumer);
            mSnapshot = mConsumers.ToArray();
        }
    }

    public static void RemoveConsumer(ILogConsumer consumer)
    {
        lock (mConsumers)
        {
            // Removes only the first occurrence of a duplicate.
            mConsumers.Remove(consumer);
            mSnapshot = mConsumers.ToArray();
        }
    }

    public static void RemoveConsumerByType(Type type)
    {
        lock (mConsumers)
        {
            mConsumers.RemoveAll(c => c.GetType() == type);
            mSnapshot = mConsumers.ToArray();
        }
    }

    /// <summary>
    /// The text is formatted before Write checks MinSeverity, so a filtered message is still
    /// formatted.
    /// </summary>
    public static void d(string format, params object[] args) { Write(Severity.DEBUG, Format(format, args)); }
    public static void i(string format, params object[] args) { Write(Severity.INFO, Format(format, args)); }
    public static void w(string format, params object[] args) { Write(Severity.WARNING, Format(format, args)); }
    public static void e(string format, params object[] args) { Write(Severity.ERROR, Format(format, args)); }

    /// <summary>What a terrible failure: a state that should never happen.</summary>
    public static void wtf(string format, params object[] args) { Write(Severity.FATAL, Format(format, args)); }
    /// <summary>
    /// A null exception is logged as "null exception".
    /// </summary>
    public static void wtf(Exception exception) { Write(Severity.FATAL, exception != null ? exception.ToString() : "null exception"); }
    public static void wtf(string message, Exception exception) { Write(Severity.FATAL, message + "\n" + exception); }

    private static string Format(string format, object[] args)
    {
        // A null format gives an empty message.
        if (format == null)
            return string.Empty;
        try
        {
            // Null args count as none. A format such as "{0}" with no args then throws
            // FormatException, and the raw "{0}" is logged.
            return string.Format(format, args ?? new object[0]);
        }
        catch (FormatException)
        {
            return format;
        }
    }

    private static void Write(Severity severity, string text)
    {
        // Filters before the stack is captured.
        if (severity < MinSeverity)
            return;
        ILogConsumer[] consumers = mSnapshot;
        // With no consumers the stack capture is skipped altogether.
        if (consumers.Length == 0)
            return;
        // Captured once per message and shared by all consumers.
        StackTrace stack = CallerStack();
        foreach (ILogConsumer c in consumers)
            c.Message(text, severity, stack);
    }

    /// <summary>The stack from the first frame outside this class.</summary>
    private static StackTrace CallerStack()
    {
        // Skips CallerStack's own frame; true asks for file and line information.
        StackTrace full = new StackTrace(1, true);
        // Counts frames to skip in the second trace. For Log.d from user code, the frames are
        // Write, d, user: n=0 and n=1 lie in Log and raise skip to 3, and n=2 breaks. new
        // StackTrace(3) then skips CallerStack, Write and d and starts at the user method.
        int skip = 1;
        for (int n = 0; n < full.FrameCount; n++, skip++)
        {
            var method = full.GetFrame(n).GetMethod();
            // TypeLog is nested, so its frames report TypeLog and not Log as their declaring type,
            // which is why both types are tested.
            if (method == null || (method.DeclaringType != typeof(Log) && method.DeclaringType != typeof(TypeLog)))
                break;
        }
        return new StackTrace(skip, true);
    }
}
