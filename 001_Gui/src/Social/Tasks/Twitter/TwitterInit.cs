/*
 * Initializes the Twitter plugin as a queued task and finishes only when the plugin raises its
 * initialized event, or at once in the editor.
 */
using System;
using Prime31;

namespace Social.Tasks.Twitter
{
    public sealed class TwitterInit : TwitterTask
    {
        private static readonly string CONSUMER_KEY = "YOUR_CONSUMER_KEY";
        private static readonly string CONSUMER_SECRET = "YOUR_CONSUMER_SECRET";

        // Entry Point

        protected override void Invoke(Action callback)
        {
            if (Config.Platform.Editor)
            {
                callback();
            }
            else
            {
                Action handler = ActionStack.empty;

                ActionStack.Push(ref handler, callback);
                // The lambda reads the local handler when it runs, so it unsubscribes the same
                // delegate that was added to the event after both pushes.
                ActionStack.Push(ref handler, () => { 
                    TwitterManager.twitterInitializedEvent -= handler;
                });

                TwitterManager.twitterInitializedEvent += handler;
                TwitterAndroid.init(CONSUMER_KEY, CONSUMER_SECRET, "twitterplugin");
            }
        }

    }
}
