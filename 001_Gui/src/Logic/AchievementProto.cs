/*
 * Defines one achievement as parsed from XML. The numeric id becomes localization tag keys, and
 * each "externalAchievement" child becomes an AchievementExternalProto in externalAchievements,
 * which holds the platform-specific identifiers.
 */
using System;
using System.Collections.Generic;

using System.Xml;

namespace Logic
{
    public class AchievementProto : AbstractData
    {
        [PropertyBinder] public int                                     id;
                         /// <summary>
                         /// Created with the object, so it is never null. _parseNode appends
                         /// without clearing, so parsing the same data twice adds each entry again.
                         /// </summary>
                         public List<AchievementExternalProto>          externalAchievements = new List<AchievementExternalProto>();
        [PropertyBinder] public string                                  shortName;


        public AchievementProto()
        {
        }

        /// <summary>
        /// Example: id 7 gives "TBL_ACHIEVEMENT_000007_NAME"; an id of 0 or below gives an empty
        /// string.
        /// </summary>
        public static string getAchievementTagName( int id )
        {
            return (id > 0) ? string.Format("TBL_ACHIEVEMENT_{0:D6}_NAME", id) : string.Empty;
        }

        public string name
        {
            get { return getAchievementTagName(id); }
        }

        public static string getAchievementTagDesc( int id )
        {
            return (id > 0) ? string.Format("TBL_ACHIEVEMENT_{0:D6}_DESCRIPTION", id) : string.Empty;
        }

        public string desc
        {
            get { return getAchievementTagDesc(id); }
        }

        public override int getId() { return id; }

        protected override bool _parseNode(XmlNode childNode)
        {
            // Each child is parsed by its own proto, which picks the platform id; any other node
            // goes to the base parser.
            if (childNode.Name.Equals("externalAchievement"))
            {
                AchievementExternalProto proto = new AchievementExternalProto();
                proto.parse(childNode);
                externalAchievements.Add(proto);

                return true;
            }

            return base._parseNode(childNode);
        }
    }
}
