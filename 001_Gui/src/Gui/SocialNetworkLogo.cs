/*
 * Maps a social API to a logo frame index, using the position of its exact runtime type in
 * ImageLayout. For example, a GameCenterSocialApi gives 3. A null API, or a type not in the list
 * (including a subclass of a listed type), logs an error and returns 0, the same frame as the
 * first entry.
 */
using Common;
using System;

namespace Gui
{
    public static class SocialNetworkLogo
    {
        private static readonly Type[] ImageLayout = new Type[]
        {
            typeof(FacebookSocialApi),
            typeof(TwitterSocialApi),
            typeof(GooglePlusSocialApi),
            typeof(GameCenterSocialApi),
            typeof(GooglePlaySocialApi),
            typeof(GuestSocialApi),
        };

        public static uint GetFrameIndex(SocialApi Sn)
        {
            uint index = 0;
            if(Sn == null)
            {
                Log.e("Failed to find social network logo index - Passed social network is null");
            }
            else
            {
                int logoIndex = Array.IndexOf<Type>(ImageLayout, Sn.GetType());
                if (logoIndex < 0)
                {
                    Log.e("Failed to find social network logo index - Image layout does not contain specified social network");
                }
                else
                {
                    index = (uint)logoIndex;
                }
            }
            return index;
        }
    }
}
