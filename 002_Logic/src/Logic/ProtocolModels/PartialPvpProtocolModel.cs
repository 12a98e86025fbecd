/*
 * Partial response wrapping one HeroPvpProtocolModel as protobuf field 101, under DataModel number
 * 34, with the same false and true extra arguments as other wrapped data.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(34)]
    public sealed class PartialPvpProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(101)]
        [DataModelProperty(101, "data", false, true)]
        public HeroPvpProtocolModel data;

        public override string ToString() {
            return "PartialPvpProtocolModel{" +
                   "data=" + data +
                   "} " + base.ToString();
        }
    }
}
