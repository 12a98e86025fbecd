/*
 * Keeps one object alive across scene loads and forwards Unity's logged exceptions to Log.wtf,
 * wrapped so they keep Unity's stack trace.
 */
using System;
using UnityEngine;

public sealed class LogHandler: MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        Application.RegisterLogCallback(LogCallbackHandler);
    }

    private void OnDisable()
    {
        // Registering null clears the callback, so nothing is forwarded while the handler is
        // disabled.
        Application.RegisterLogCallback(null);
    }

    private void LogCallbackHandler(string Message, string StackTrace, LogType LogType)
    {
        if(LogType.Exception == LogType)
        {
            Log.wtf(new UnhandledException(Message, StackTrace));
        }
    }

    private sealed class UnhandledException : Exception
    {
        private string mStackTrace;

        public UnhandledException(string Message, string StackTrace)
            :
            base("Unhandled " + Message)
        {
            mStackTrace = StackTrace;
        }

        /// <summary>
        /// The wrapper is never thrown, so it returns the trace string Unity supplied.
        /// </summary>
        public override string StackTrace
        {
            get
            {
                return mStackTrace;
            }
        }
    }
}
