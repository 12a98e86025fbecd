/*
 * Extends Response with one nested Player record holding an id, a display name, icon and
 * high-resolution image addresses in both Uri and Url forms, and a retrieval timestamp. Every
 * Player field is a string, RetrievedTimestamp included, so any parsing of these values happens
 * outside this class.
 */
using Logic;
using Tablets.Social.Common;

namespace Tablets.Social.GooglePlayServices
{
    [DataModel]
    public class PlayerResponse : Response
    {
        [DataModel]
        public class Player
        {
            [DataModelProperty(0)]
            public string PlayerId;

            [DataModelProperty(0)]
            public string DisplayName;

            [DataModelProperty(0)]
            public string IconImageUri;
            
            [DataModelProperty(0)]
            public string IconImageUrl;

            [DataModelProperty(0)]
            public string HiResImageUri;

            [DataModelProperty(0)]
            public string HiResImageUrl;

            [DataModelProperty(0)]
            public string RetrievedTimestamp;
        }

        [DataModelProperty(0)]
        public Player player;
    }
}
