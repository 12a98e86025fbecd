using Logic;
using Tablets.Social.Common;

namespace Tablets.Social.Facebook
{
    /// <summary>
    /// The player's own profile from the Facebook plugin.
    /// </summary>
    [DataModel]
    public class MeDataResponse : Response
    {
        [DataModelProperty(0)]
        public string id;
        [DataModelProperty(0)]
        public string name;
        [DataModelProperty(0)]
        public string gender;
    }
}
