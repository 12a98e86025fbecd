/*
 * Base result with a success flag plus an error code and an error message, both held as strings.
 */
using Logic;

namespace Tablets.Social.Common
{
    [DataModel]
    public class Response
    {
        [DataModelProperty(0)]
        public bool success;
        [DataModelProperty(1)]
        public string errorCode;
        [DataModelProperty(2)]
        public string errorMsg;
    }
}
