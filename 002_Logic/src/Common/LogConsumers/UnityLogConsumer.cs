using System;
using System.Diagnostics;

namespace Common.LogConsumers
{
    /// <summary>
    /// Writes log messages to the Unity console: debug and info through Debug.Log, warnings through
    /// Debug.LogWarning, errors through Debug.LogError.
    /// </summary>
    public class UnityLogConsumer : Log.ILogConsumer
    {
        public bool IsOptional
        {
            get { return false; }
        }

        public void Message(string text, Log.Severity severity, StackTrace stack)
        {
            switch (severity)
            {
                case Log.Severity.DEBUG:
                case Log.Severity.INFO:
                    UnityEngine.Debug.Log(text);
                    break;
                case Log.Severity.WARNING:
                    UnityEngine.Debug.LogWarning(text);
                    break;
                default:
                    UnityEngine.Debug.LogError(text);
                    break;
            }
        }
    }
}
