using Logic;
using Tablets.Social.Common;

namespace Tablets.Social.Facebook
{
    /// <summary>
    /// Result of a wall post; postId is set when the post was made.
    /// </summary>
    [DataModel]
    public class PostResponse : Response
    {
        [DataModelProperty(0)]
        public string postId;
    }
}
