/*
 * Pairs a shop item prototype with a minimum and maximum progress value for a promo lottery entry.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PromoLotteryDataProtocolModel : AbstractData {
        /// <summary>
        /// This is the only shown member whose second DataModelProperty flag is true.
        /// </summary>
        [ProtoMember(1)]
        [DataModelProperty(1, "item", false, true, false, false)]
        public ItemPrototypeShopProtocolModel item;

        /// <summary>
        /// Single values are concatenated using the current culture's formatting, so the decimal
        /// separator in ToString output can vary.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "min", false, false, false, false)]
        public Single minProgress;

        [ProtoMember(3)]
        [DataModelProperty(3, "max", false, false, false, false)]
        public Single maxProgress;

        public override string ToString() {
            return "PromoLotteryDataProtocolModel{" +
                "item=" + item +
                ", minProgress=" + minProgress +
                ", maxProgress=" + maxProgress +
                '}';
        }
    }
}
