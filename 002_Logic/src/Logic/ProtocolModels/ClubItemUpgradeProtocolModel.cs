/*
 * Upgrade-side counterpart of the club item, with the same DataModel(8) and no added fields.
 * ToString prints empty braces, a space, then the base upgrade model's text.
 */
using System.Xml.Serialization;

namespace Logic.ProtocolModels
{
    /**
     * Предметы из новой системы гильдии
     */
    [DataModel(8), ProtoBuf.ProtoContract]
    public sealed class ClubItemUpgradeProtocolModel : ItemUpgradeProtocolModel
    {
        public ClubItemUpgradeProtocolModel() : base()
        {
        }

        public override string ToString()
        {
            return "ClubItemUpgradeProtocolModel{}"
                + ' ' + base.ToString();
        }
    }
}
