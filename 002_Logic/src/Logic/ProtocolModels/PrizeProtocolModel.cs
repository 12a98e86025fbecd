/*
 * Holds a prize made of optional amounts: money, stars, ad scores and mech reward coins, plus an
 * optional item id and level. Each member is a nullable Int32, so any part that was not sent stays
 * null.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PrizeProtocolModel : AbstractData {
        /// <summary>
        /// Money, stars and adScores1 pass an extra "0" as the last DataModelProperty argument.
        /// Item, itemLevel and mechRewardCoins do not.
        /// </summary>
        [ProtoMember(1)]
        [DataModelProperty(1, "money", true, false, false, false, "0")]
        public Int32? money;

        [ProtoMember(2)]
        [DataModelProperty(2, "stars", true, false, false, false, "0")]
        public Int32? stars;

        [ProtoMember(3)]
        [DataModelProperty(3, "ads1", true, false, false, false, "0")]
        public Int32? adScores1;

        /// <summary>
        /// Item and itemLevel are separate nullables. Nothing here requires them to be set
        /// together.
        /// </summary>
        [ProtoMember(4)]
        [DataModelProperty(4, "item", true, false, false, false)]
        public Int32? item;

        [ProtoMember(5)]
        [DataModelProperty(5, "itemLevel", true, false, false, false)]
        public Int32? itemLevel;

        [ProtoMember(6)]
        [DataModelProperty(6, "mechRewardCoins", true, false, false, false)]
        public Int32? mechRewardCoins;

        /// <summary>
        /// Each null member prints as empty text after its "=".
        /// </summary>
        public override string ToString() {
            return "PrizeProtocolModel{" +
                "money=" + money +
                ", stars=" + stars +
                ", adScores1=" + adScores1 +
                ", item=" + item +
                ", itemLevel=" + itemLevel +
                ", mechRewardCoins=" + mechRewardCoins +
                '}';
        }
    }
}
