/*
 * Runs one Twitter API call as a queued task. Invoke saves the queue callback, subscribes to the
 * plugin's finish and fail events, then starts the request. Whichever event fires unsubscribes
 * both handlers, reports to Callback and then calls the saved callback so the next task can start.
 * In the editor the request fails at once without calling the plugin.
 */
using System;
using System.Collections.Generic;
using Prime31;

namespace Social.Tasks.Twitter
{
    public sealed class TwitterApiRequest : TwitterTask
    {
        private Action taskCallback;

        public string Method { get; set; }

        public string Path { get; set; }

        public Dictionary<string, string> Params { get; set; }

        /// <summary>
        /// Receives (true, response) on success and (false, null) on failure, before the queue
        /// advances.
        /// </summary>
        public Action<bool, object> Callback { get; set; }

        public object Response { get; private set; }

        // Event Handlers

        private void InvokeHandler(bool result, object response)
        {
            if (Callback != null)
            {
                Callback(result, response);
            }
        }

        private void HandleRequestSuccess(object response)
        {
            Log.i("API request successful");

            // Unsubscribing first keeps events from later requests from reaching this task after
            // it has finished.
            ClearNativeEventHandlers();

            InvokeHandler(true, response);

            taskCallback();
        }

        private void HandleRequestFailure(string error)
        {
            Log.e("API request failed - " + error);

            ClearNativeEventHandlers();

            InvokeHandler(false, null);

            taskCallback();
        }

        private void ClearNativeEventHandlers()
        {
            TwitterManager.requestDidFinishEvent -= HandleRequestSuccess;
            TwitterManager.requestDidFailEvent -= HandleRequestFailure;
        }

        private void SetupNativeEventHandlers()
        {
            TwitterManager.requestDidFinishEvent += HandleRequestSuccess;
            TwitterManager.requestDidFailEvent += HandleRequestFailure;
        }

        // Entry Point

        private void PerformRequest()
        {
            Log.i("API request - [{0} {1}]", Method, Path);

            if (Config.Platform.Editor)
            {
                HandleRequestFailure("Dummy Twitter can not perform API requests!");
            }
            else
            {
                TwitterAndroid.performRequest(Method, Path, Params);
            }
        }

        protected override void Invoke(Action callback)
        {
            taskCallback = callback;

            // Handlers are attached before the request starts, so an event raised during
            // PerformRequest is still caught.
            SetupNativeEventHandlers();

            PerformRequest();
        }
    }
}
