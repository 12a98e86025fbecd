/*
 * Extends Response with a list of Person records, using the Person structure defined in the same
 * namespace.
 */
using System.Collections.Generic;
using Logic;
using Tablets.Social.GooglePlayServices;
using Tablets.Social.Common;

namespace Tablets.Social.GooglePlayServices
{
    [DataModel]
    public class FriendsResponse : Response
    {
        [DataModelProperty(0)]
        public List<Person> friends;
    }
}
