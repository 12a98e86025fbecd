/*
 * Extends Response with an integer client count under index 0.
 */
using Logic;
using Tablets.Social.Common;

namespace Tablets.Social.GooglePlayServices
{
    [DataModel]
    public class ClientsResponse : Response
    {
        [DataModelProperty(0)]
        public int clients;
    }
}
