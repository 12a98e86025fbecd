/*
 * Links an achievement to a platform store identifier. The "id" child node carries one attribute
 * per platform, and the attribute for the current platform supplies the id; other fields are bound
 * by name.
 */
using static Config;
using System;
using System.Xml;

namespace Logic
{
    public class AchievementExternalProto : AbstractData
    {
        [PropertyBinder] public  byte    ulvl;
        public  string  id;
        [PropertyBinder] public bool visible;
        [PropertyBinder] public bool incremental;

        public AchievementExternalProto()
        { }

        protected override bool _parseNode( XmlNode childNode )
        {
            if (childNode.Name.Equals("id"))
            {
                string lookupKey = Platform.iOS ? "ios" : Platform.Android ? "android" : null;
                // If the current platform's attribute is missing, id keeps its previous value and
                // the node still counts as handled.
                XmlAttribute attribute = childNode.Attributes[lookupKey];

                if (attribute != null)
                    id = attribute.Value;

                return true;
            }

            return base._parseNode(childNode);
        }
    }
}
