/*
 * Partial response carrying one int rate, numbered 100 as both protobuf field and DataModel
 * property, under DataModel number 39.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(39)]
    public sealed class PartialHeroRateProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(100)]
        [DataModelProperty(100, "rate")]
        public int rate;

        public override string ToString() {
            return "PartialHeroRateProtocolModel{" +
                   "rate=" + rate +
                   "} " + base.ToString();
        }
    }
}
