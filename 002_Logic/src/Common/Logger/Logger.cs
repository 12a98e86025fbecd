using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Xml;
using UnityEngine;

namespace Common.Logger {
    /// <summary>
    /// A helper class for logging which wraps the Log library and exposes a 
    /// simpler, more Unity-style interface for logging.
    /// This class adds a log to the Output window (exists in all platforms) using Unity's Debug class.
    /// Log messages will be ignored unless the "USE_LOGGER" conditional compilation symbol is added to the project.
    /// Logging function calls will always be removed in builds unless the conditional compilation symbol is set.
    /// </summary>
    public sealed class Logger {
        private Type _type;
        private Log.ILog _logger;
        private static bool _configInited = false;
        private Logger(Type type) {
            _type = type;
            _logger = Log.LogManager.GetLogger(type);
        }

        private Logger(Type type, bool showInChat):this(type) {
            this.showInChat = showInChat;
        }

        private static string _configPath = "config/";

        private static string _configName4Android = "log4Android.config";

        private static void _initConfig() {
            if (_configInited) {
                return;
            }
            string configName = string.Empty;
#if UNITY_ANDROID
        configName = _configPath + _configName4Android;
#endif
            string configText = null;
            TextAsset logConfigText = Resources.Load<TextAsset>(configName);
            if (logConfigText == null) {
                _configInited = true;
                return;
            }
            configText = logConfigText.text;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(configText);
            XmlNode node = doc.FirstChild;
            node = node.NextSibling;
            Log.Config.XmlConfigurator.Configure(node as XmlElement);
            _configInited = true;
        }

        public static Logger Get(Type type) {
            Logger logger = new Logger(type);
            return logger;
        }

        public static Logger Get(Type type, bool showInChat) {
            Logger logger = new Logger(type, showInChat);
            return logger;
        }

        public static bool logDebugEnabled = false;

        public static bool logInfoEnabled = false;

        public static bool logWarningEnabled = false;

        private bool showInChat = false;

        public bool isSilent = false;

        public bool IsDebugEnabled {
            get {
                _initConfig();
                return !isSilent && logDebugEnabled;
            }
        }

        public bool IsErrorEnabled {
            get {
                _initConfig();
                return true;
            }
        }

        public bool IsFatalEnabled {
            get {
                _initConfig();
                return true;
            }
        }

        public bool IsInfoEnabled {
            get {
                _initConfig();
                return !isSilent && logInfoEnabled; 
            }
        }

        public bool IsWarnEnabled {
            get {
                _initConfig();
                return !isSilent && logWarningEnabled;
            }
        }

        /// <summary>
        /// This is a simple function for pre-processing logging format. This should not be used outside this class.
        /// </summary>
        private static string _getFormattedString(string format, params object[] args) {
            return args.Length > 0 ? string.Format(format, args) : format;
        }

        /// <summary>
        /// print log only on [Development platform or device].
        /// </summary>
        [Conditional("USE_LOGGER")]
        public void Debug(string format, params object[] args) {
            if (IsDebugEnabled) {
                string message = _getFormattedString(format, args);
                _logger.Debug(message);
                InternalPlatformLog.LogDebug(message, _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void Info(string format, params object[] args) {
            if (IsInfoEnabled) {
                var message = _getFormattedString(format, args);
                _logger.Info(message);
                InternalPlatformLog.LogInfo(message, _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void Warn(string format, params object[] args) {
            if (IsWarnEnabled) {
                var message = _getFormattedString(format, args);
                _logger.Warn(message);
                InternalPlatformLog.LogWarning(message, _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void Error(string message, Exception exception) {
            if (IsErrorEnabled)
            {
                _logger.Error(message, exception);
                InternalPlatformLog.LogError(string.Format("Msg:{0}, Exception Details {1}", message, exception.Message), _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void Error(string format, params object[] args) {
            if (IsErrorEnabled) {
                var message = _getFormattedString(format, args);
                _logger.Error(message);
                InternalPlatformLog.LogError(message, _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void Fatal(object message, Exception exception) {
            if (IsFatalEnabled) {
                _logger.Fatal(message, exception);
                InternalPlatformLog.LogError(string.Format("Msg:{0}, Exception Details {1}", message, exception.Message), _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void Fatal(string format, params object[] args) {
            if (IsFatalEnabled) {
                var message = _getFormattedString(format, args);
                _logger.Fatal(message);
                InternalPlatformLog.LogError(message, _type, showInChat);
            }
        }

        /// <summary>
        /// print log only on [Development platform or device].
        /// </summary>
        [Conditional("USE_LOGGER")]
        public void ErrorA(string message, Exception exception) {
            if (IsErrorEnabled) {
                _logger.Error(message, exception);
                if (exception.InnerException != null) {
                    _logger.Error("---InnerExceptions begin---");
                    for (Exception x = exception.InnerException; x != null; x = x.InnerException) {
                        _logger.ErrorFormat("Inner Exception message {0}\nException Stack {1}", x.Message, x.StackTrace);
                    }
                    _logger.Error("---InnerExceptions end---");
                }
                string result = string.Format("Message: {0}\nException Details:\n{1}\nException Stack:\n{2}",
                    message, exception.Message, exception.StackTrace);
                InternalPlatformLog.LogError(result, _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void ErrorA(string format, params object[] args) {
            var message = _getFormattedString(format, args);
            if (IsErrorEnabled) {
                _logger.Error(message);
                InternalPlatformLog.LogError(message, _type, showInChat);
            }
        }

        [Conditional("USE_LOGGER")]
        public void Assert(bool condition, string format, params object[] args) {
            if (!condition) {
                var message = _getFormattedString(format, args);
                if (IsErrorEnabled) {
                    _logger.Error(message);
                    InternalPlatformLog.LogError(message, _type, showInChat);
                }
            }
        }

        [Conditional("USE_LOGGER")]
        public void Assert(bool condition, string message) {
            if (!condition && IsErrorEnabled) {
                _logger.ErrorFormat(message);
                InternalPlatformLog.LogError(message, _type, showInChat);
            }
        }

        public void propertyValueIsOutOfRange(PropertyInfo propInfo, object obj, object value) {
#if USE_LOGGER
            Assert(false, "The value(" + value + ") of property(" + propInfo.Name + ") in object(" + obj + ") is out of range.");
#endif
        }
        
        /// <summary>
        /// Add different branches for different platforms or filters.
        /// </summary>
        public static class InternalPlatformLog {
            private enum Level {
                Debug,
                Info,
                Error,
                Warning
            }

            public static void LogInfo(object msg, Type type, bool showInChat) {
                _logMessage(msg, type, Level.Info, showInChat);
            }

            public static void LogDebug(object msg, Type type, bool showInChat) {
                _logMessage(msg, type, Level.Debug, showInChat);
            }

            public static void LogError(object msg, Type type, bool showInChat) {
                _logMessage(msg, type, Level.Error, showInChat);
            }

            public static void LogWarning(object msg, Type type, bool showInChat) {
                _logMessage(msg, type, Level.Warning, showInChat);
            }

            private static string _FormatMessage(Type type, object value) {
                var sb = new StringBuilder(512);
                if(type != null) {
                    sb.Append(":: ");
                    sb.Append(type.Name);
                    sb.Append(" ");
                }
                if (value != null) {
                    sb.Append(":: ");
                    sb.Append(value);
                }
                sb.Append("\n");
                return sb.ToString();
            }

            private static void _logMessage(object value, Type type, Level level, bool showInChat) {
                var msg = _FormatMessage(type, value);
                switch(level) {
                    case Level.Debug:
                        UnityEngine.Debug.Log(msg);
                        break;
                    case Level.Info:
                        UnityEngine.Debug.Log(msg);
                        break;
                    case Level.Error:
                        UnityEngine.Debug.LogError(msg);
                        break;
                    case Level.Warning:
                        UnityEngine.Debug.LogWarning(msg);
                        break;
                }
            }
        }
    }
}
