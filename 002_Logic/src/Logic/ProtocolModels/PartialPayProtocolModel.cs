/*
 * Reports a payment as a partial response: a plain long time and int reals. It also carries a
 * nullable payment id, order id, amount and operation type as protobuf fields 22 to 25, under
 * DataModel number 8.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(8)]
    public sealed class PartialPayProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "tm")]
        public long time;

        [ProtoMember(21)]
        [DataModelProperty(21, "reals")]
        public int reals;

        /// <summary>
        /// Nullable, so a missing value stays null instead of becoming zero, and protobuf-net
        /// writes nothing for null.
        /// </summary>
        [ProtoMember(22)]
        [DataModelProperty(22, "pid", true)]
        public long? paymentId;

        [ProtoMember(23)]
        [DataModelProperty(23, "id", true)]
        public int? orderId;

        [ProtoMember(24)]
        [DataModelProperty(24, "amount", true)]
        public int? amount;

        [ProtoMember(25)]
        [DataModelProperty(25, "op", true)]
        public int? opType;

        public override string ToString() {
            return "PartialPayProtocolModel{" +
                   "time=" + time +
                   ", reals=" + reals +
                   ", paymentId=" + paymentId +
                   ", orderId=" + orderId +
                   ", amount=" + amount +
                   ", opType=" + opType +
                   "} " + base.ToString();
        }
    }
}
