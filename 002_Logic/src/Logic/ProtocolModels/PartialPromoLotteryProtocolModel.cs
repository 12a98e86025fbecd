/*
 * Partial response for a promo lottery: a float progress, plus a next item and a reward that may
 * be null, as protobuf fields 20 to 22 under DataModel number 28.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(28)]
    public sealed class PartialPromoLotteryProtocolModel : PartialResponseProtocolModel {
        /// <summary>
        /// protobuf-net writes a float as four fixed bytes.
        /// </summary>
        [ProtoMember(20)]
        [DataModelProperty(20, "pr")]
        public float progress;

        [ProtoMember(21)]
        [DataModelProperty(21, "next", true)]
        public ItemProtocolModel nextItem;

        [ProtoMember(22)]
        [DataModelProperty(22, "reward", true)]
        public ScriptPrizeProtocolModel reward;

        public override string ToString() {
            return "PartialPromoLotteryProtocolModel{" +
                   "progress=" + progress +
                   ", nextItem=" + nextItem +
                   ", reward=" + reward +
                   "} " + base.ToString();
        }
    }
}
