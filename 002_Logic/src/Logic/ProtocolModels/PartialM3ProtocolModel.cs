/*
 * Partial response wrapping one PartialM3DataProtocolModel as protobuf field 20 with key "m3",
 * under DataModel number 15.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(15)]
    public sealed class PartialM3ProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "m3")]
        public PartialM3DataProtocolModel data;

        public override string ToString() {
            return "PartialM3ProtocolModel{" +
                   "data=" + data +
                   "} " + base.ToString();
        }
    }
}
