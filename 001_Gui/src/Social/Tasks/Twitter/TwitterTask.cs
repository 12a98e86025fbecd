/*
 * Base class for Twitter tasks; they all share the single Task<TwitterSocialApi> queue, so they
 * run one at a time in the order they were scheduled.
 */
using Common;
using Prime31;

namespace Social.Tasks.Twitter
{
    public abstract class TwitterTask : Task<TwitterSocialApi>
    {
        protected TwitterTask()
        {
        }
    }
}
