/*
 * Partial response updating timeout data for both sides of a group-war battle. Each side is a
 * GroupWarMemberTimeoutsProtocolModel under protobuf fields 20 and 21, with DataModel number 54.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(54)]
    public sealed class PartialGroupWarBattleUpdTimeoutsProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "at")]
        public GroupWarMemberTimeoutsProtocolModel attacker;

        [ProtoMember(21)]
        [DataModelProperty(21, "df")]
        public GroupWarMemberTimeoutsProtocolModel defender;

        public override string ToString() {
            // Null sides print as empty text.
            return "PartialGroupWarBattleUpdTimeoutsProtocolModel{" +
                   "attacker=" + attacker +
                   ", defender=" + defender +
                   "} " + base.ToString();
        }
    }
}
