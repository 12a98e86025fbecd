/*
 * Person record holding an id, a verified flag, a Plus-user flag, a circle count, gender,
 * language, display name, object type and URL, plus nested Name and Image types. Every field,
 * including those inside Name and Image, is tagged with data-model index 0.
 */
using Logic;

namespace Tablets.Social.GooglePlayServices
{
    [DataModel]
    public class Person
    {
        [DataModel]
        public class Name
        {
            [DataModelProperty(0)]
            public string familyName;
            [DataModelProperty(0)]
            public string givenName;
        }

        [DataModel]
        public class Image
        {
            [DataModelProperty(0)]
            public string url;
        }

        [DataModelProperty(0)]
        public string id;
        [DataModelProperty(0)]
        public bool verified;
        [DataModelProperty(0)]
        public Name name;
        /// <summary>
        /// A plain int, so it reads as 0 whenever it hasn't been filled.
        /// </summary>
        [DataModelProperty(0)]
        public int circledByCount;
        [DataModelProperty(0)]
        public string gender;
        [DataModelProperty(0)]
        public Image image;
        [DataModelProperty(0)]
        public bool isPlusUser;
        [DataModelProperty(0)]
        public string language;
        [DataModelProperty(0)]
        public string displayName;
        [DataModelProperty(0)]
        public string objectType;
        [DataModelProperty(0)]
        public string url;
    }
}
