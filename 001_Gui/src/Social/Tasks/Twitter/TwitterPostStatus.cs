/*
 * Builds and posts a tweet as a queued task. The description is cut to 140 characters. A shortened
 * app link is then added asynchronously if it fits, followed by the hashtags if they fit. The
 * status is then posted, or only logged in the editor. The result goes to PostResultHandler once,
 * then the queue callback runs.
 */
using System;
using Common;
using Gui;
using Prime31;

namespace Social.Tasks.Twitter
{
    public sealed class TwitterPostStatus : TwitterTask
    {
        private static readonly int LENGTH = 140;
        private static readonly string HASHTAGS = "#game #mojostars";

        private Action taskCallback;

        /// <summary>
        /// Built up by AppendBody, AppendUrl and AppendHashtags in that order.
        /// </summary>
        private string status = string.Empty;

        public SocialPublishData PostData { get; set; }

        public Action<bool> PostResultHandler { get; set; }

        // Event Handlers

        private void HandleRequestSuccess(object response)
        {
            ClearNativeEventHandlers();
            Complete(true);
        }

        private void HandleRequestFailure(string error)
        {
            ClearNativeEventHandlers();
            Complete(false);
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

        private void PostStatus()
        {
            if (Config.Platform.Editor)
            {
                Log.i("Status updated (Dummy):\n" + status);
                Complete(true);
            }
            else
            {
                SetupNativeEventHandlers();
                TwitterAndroid.postStatusUpdate(status);
            }
        }

        private void AppendBody()
        {
            status += PostData.description;

            if (status.Length > LENGTH)
            {
                // Example: a 150-character description keeps its first 140 characters, which
                // leaves no room for the URL or the hashtags.
                status = status.Substring(0, LENGTH);
            }
        }

        private void AppendUrl(Action callback)
        {
            GoogleUrlShortener.Shorten(PostData.appLink, (bool success, string url) =>
            {
                // A failed shortening just skips the link; the callback still runs, so the tweet
                // is still posted.
                if (success && status.Length < LENGTH)
                {
                    url = TextManager.Singleton.ParseAndFormat("SOCIAL_SHARING_MSG_URL_DESC", url);
                    // The extra space is not counted, so the status can reach exactly LENGTH: a
                    // 100-character status plus a 39-character URL gives 139 < 140 and ends at 140
                    // characters.
                    if (status.Length + url.Length < LENGTH)
                    {
                        status += " " + url;
                    }
                }
                
                callback();
            });  
        }

        private void AppendHashtags()
        {
            // The same rule applies here: the hashtags are appended only while status is at most
            // 123 characters, which gives at most 140.
            if (status.Length + HASHTAGS.Length < LENGTH)
            {
                status += " " + HASHTAGS;
            }
        }

        private void Complete(bool success)
        {
            if (PostResultHandler != null)
            {
                PostResultHandler(success);
                // Clearing the handler ensures the result is reported at most once for this task.
                PostResultHandler = null;
            }

            taskCallback();
        }

        protected override void Invoke(Action callback)
        {
            taskCallback = callback;

            AppendBody();

            // The hashtags and the post wait for the shortener's callback, so the queue stays on
            // this task until the status is sent.
            AppendUrl(() =>
            {
                AppendHashtags();
                PostStatus();
            });
        }
    }
}
