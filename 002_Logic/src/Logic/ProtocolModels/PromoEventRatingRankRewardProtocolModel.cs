/*
 * Ties a rank span, from rankMin to rankMax, to a single script prize.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PromoEventRatingRankRewardProtocolModel : AbstractData {
        /// <summary>
        /// Both bounds are plain Int32 values that read as 0 when not sent. Nothing here orders or
        /// checks them.
        /// </summary>
        [ProtoMember(1)]
        [DataModelProperty(1, "rankmin", false, false, false, false)]
        public Int32 rankMin;

        [ProtoMember(2)]
        [DataModelProperty(2, "rankmax", false, false, false, false)]
        public Int32 rankMax;

        /// <summary>
        /// The first flag is false, but the prize is still a reference that can be null.
        /// </summary>
        [ProtoMember(3)]
        [DataModelProperty(3, "reward", false, false, false, false)]
        public ScriptPrizeProtocolModel reward;

        public override string ToString() {
            return "PromoEventRatingRankRewardProtocolModel{" +
                "rankMin=" + rankMin +
                ", rankMax=" + rankMax +
                ", reward=" + reward +
                '}';
        }
    }
}
