/*
 * Partial response reporting one hero's online status during a group war. The hero id is protobuf
 * field 20 and the flag is 21, under DataModel number 55.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(55)]
    public sealed class PartialGroupWarUpdOnlineProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "id")]
        public int heroId;

        [ProtoMember(21)]
        [DataModelProperty(21, "st")]
        public bool onlineStatus;

        public override string ToString() {
            return "PartialGroupWarUpdOnlineProtocolModel{" +
                   "heroId=" + heroId +
                   ", onlineStatus=" + onlineStatus +
                   "} " + base.ToString();
        }
    }
}
