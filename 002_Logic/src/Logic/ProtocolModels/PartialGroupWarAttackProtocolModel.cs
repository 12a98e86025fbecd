/*
 * Partial response carrying one WarInfoResponseProtocolModel as protobuf field 20, registered
 * under DataModel number 18.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(18)]
    public sealed class PartialGroupWarAttackProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "war")]
        public WarInfoResponseProtocolModel war;

        public override string ToString() {
            // A null war appends nothing after "war=".
            return "PartialGroupWarAttackProtocolModel{" +
                   "war=" + war +
                   "} " + base.ToString();
        }
    }
}
