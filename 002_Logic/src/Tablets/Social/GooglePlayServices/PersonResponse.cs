/*
 * Extends Response with one Person record under index 0.
 */
using Logic;
using Tablets.Social.Common;

namespace Tablets.Social.GooglePlayServices
{
    [DataModel]
    public class PersonResponse : Response
    {
        [DataModelProperty(0)]
        public Person person;
    }
}
