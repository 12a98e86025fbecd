using System.Collections.Generic;
using Logic;
using Tablets.Social.Common;

namespace Tablets.Social.Facebook
{
    /// <summary>
    /// Result of an app request (invite): the request id and the friends it was sent to.
    /// </summary>
    [DataModel]
    public class AppRequestResponse : Response
    {
        [DataModelProperty(0)]
        public string request;
        [DataModelProperty(0)]
        public List<string> to;
    }
}
