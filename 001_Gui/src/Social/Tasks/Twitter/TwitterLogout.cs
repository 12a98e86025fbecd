/*
 * Logs out of Twitter as a queued task; it skips the plugin in the editor and completes
 * synchronously in both cases.
 */
using System;
using Prime31;

namespace Social.Tasks.Twitter
{
    public sealed class TwitterLogout : TwitterTask
    {
        protected override void Invoke(Action callback)
        {
            if (!Config.Platform.Editor)
            {
                TwitterAndroid.logout();
            }

            callback();
        }
    }
}
