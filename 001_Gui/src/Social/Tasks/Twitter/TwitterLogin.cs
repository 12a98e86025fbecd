/*
 * Logs in to Twitter as a queued task. If already logged in, or running in the editor, it reports
 * success with an empty username at once. Otherwise it subscribes to the login events and shows
 * the plugin's login dialog. Success unsubscribes, calls SuccessHandler and completes the task.
 * Failure unsubscribes and then sorts the error. An empty error or a cancel message completes the
 * task at once through FailureHandler. Any other error shows an error form, and the task completes
 * only when that form's action runs.
 */
using System;
using System.Text.RegularExpressions;
using Common;
using Gui;
using Prime31;

namespace Social.Tasks.Twitter
{
    public sealed class TwitterLogin : TwitterTask
    {
        private Action taskCallback;

        public Action<string> SuccessHandler { get; set; }

        public Action<string> FailureHandler { get; set; }

        // Event Handlers

        private void HandleLoginSuccess(string username)
        {
            Log.i("Login successful");

            ClearNativeEventHandlers();

            if (SuccessHandler != null)
            {
                SuccessHandler(username);
            }

            taskCallback();
        }

        /// <summary>
        /// The message only needs to contain one of the two alternatives anywhere in it to count as
        /// a time or connection error.
        /// </summary>
        private static readonly string TIME_ERROR_PATTERN = "Failed to validate oauth signature|Problems while creating connection";
        /// <summary>
        /// Matches "Canceled", "canceled", "Cancelled" and similar: the class allows either case of
        /// the first letter and l+ allows one or more l's.
        /// </summary>
        private static readonly string CANCEL_ERROR_PATTERN = "[Cc]ancel+ed";

        private void HandleLoginFailure_CompleteTask(string error)
        {
            if (FailureHandler != null)
            {
                FailureHandler(error);
            }

            taskCallback();
        }

        private void HandleLoginFailure_HandleError(string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                // User Cancelled Login Request
                HandleLoginFailure_CompleteTask(error);
            }
            else if (Regex.Match(error, CANCEL_ERROR_PATTERN).Success)
            {
                // User Cancelled Login Request
                HandleLoginFailure_CompleteTask(error);
            }
            else
            {
                MessageForm messageForm = MessageForm.Error();

                // Known signature and connection failures get a localized message key; any other
                // error text is shown as it is.
                if (Regex.Match(error, TIME_ERROR_PATTERN).Success)
                {
                    messageForm.setMessageText("TWITTER_ERROR_INVALID_TIME_ERROR_TEXT");
                }
                else
                {
                    messageForm.setMessagePlainText(error);
                }

                // The form cannot be closed, so the task completes only through the action
                // handler, whatever bool the handler receives.
                messageForm.DisableClose();

                messageForm.setActionHandler((bool b) =>
                {
                    HandleLoginFailure_CompleteTask(error);
                });
            }
        }

        private void HandleLoginFailure(string error)
        {
            Log.e("Login failed - " + error);

            ClearNativeEventHandlers();

            HandleLoginFailure_HandleError(error);
        }

        private void ClearNativeEventHandlers()
        {
            TwitterManager.loginSucceededEvent -= HandleLoginSuccess;
            TwitterManager.loginFailedEvent -= HandleLoginFailure;
        }

        private void SetupNativeEventHandlers()
        {
            TwitterManager.loginSucceededEvent += HandleLoginSuccess;
            TwitterManager.loginFailedEvent += HandleLoginFailure;
        }

        // Entry Point

        private static bool IsLoggedIn()
        {
            bool result = false;

            result = TwitterAndroid.isLoggedIn();

            return result;
        }

        protected override void Invoke(Action callback)
        {
            taskCallback = callback;

            if (IsLoggedIn())
            {
                // HandleLoginSuccess also removes the event handlers here, even though they were
                // never added; removing a delegate that is not subscribed has no effect in C#.
                HandleLoginSuccess(string.Empty);
            }
            else if (Config.Platform.Editor)
            {
                HandleLoginSuccess(string.Empty);
            }
            else
            {
                SetupNativeEventHandlers();

                TwitterAndroid.showLoginDialog(false);
            }
        }
    }
}
