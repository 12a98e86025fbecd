using System.Collections.Generic;
using Logic;
using Tablets.Social.Common;

namespace Tablets.Social.Facebook
{
    /// <summary>
    /// The player's friends from the Facebook plugin; the list may be null if success is false.
    /// </summary>
    [DataModel]
    public class FriendRequestResponse : Response
    {
        [DataModel]
        public class Friend
        {
            [DataModelProperty(0)]
            public string id;
            [DataModelProperty(0)]
            public string name;
        }

        [DataModelProperty(0)]
        public List<Friend> friends;
    }
}
