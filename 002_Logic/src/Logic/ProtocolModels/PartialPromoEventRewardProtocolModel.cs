/*
 * Partial response wrapping one PromoEventRewardProtocolModel as protobuf field 20, under
 * DataModel number 25; its DataModelProperty passes false and true as extra arguments.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(25)]
    public sealed class PartialPromoEventRewardProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "data", false, true)]
        public PromoEventRewardProtocolModel data;

        public override string ToString() {
            return "PartialPromoEventRewardProtocolModel{" +
                   "data=" + data +
                   "} " + base.ToString();
        }
    }
}
