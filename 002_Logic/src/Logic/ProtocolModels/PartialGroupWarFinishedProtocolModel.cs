/*
 * Reports the end of a group war as a partial response. It carries both groups' war info, the win
 * flag, coin and money totals, cooldown, status, a share token with its reward, bonus coins, and
 * war coins offered for sale with their time. Its protobuf fields run from 21 to 35, with no field
 * 20, under DataModel number 20. Two fields are nullable, so their absence can be told apart from
 * a default value.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(20)]
    public sealed class PartialGroupWarFinishedProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(21)]
        [DataModelProperty(21, "gr")]
        public GroupWarInfoProtocolModel ourGroup;

        [ProtoMember(22)]
        [DataModelProperty(22, "wgr")]
        public GroupWarInfoProtocolModel opponentGroup;

        [ProtoMember(23)]
        [DataModelProperty(23, "win")]
        public bool win;

        [ProtoMember(24)]
        [DataModelProperty(24, "coins")]
        public int warCoins;

        [ProtoMember(25)]
        [DataModelProperty(25, "money")]
        public int money;

        [ProtoMember(26)]
        [DataModelProperty(26, "wtm")]
        public int cooldownTime;

        [ProtoMember(27)]
        [DataModelProperty(27, "wst")]
        public int status;

        /// <summary>
        /// A null token is omitted by protobuf-net on write and reads back as null.
        /// </summary>
        [ProtoMember(28)]
        [DataModelProperty(28, "sht")]
        public string shareToken;

        [ProtoMember(29)]
        [DataModelProperty(29, "shr")]
        public SharedMessageRewardProtocolModel shareReward;

        [ProtoMember(30)]
        [DataModelProperty(30, "gbcoins")]
        public int groupBonusCoins;

        [ProtoMember(31)]
        [DataModelProperty(31, "hbcoins")]
        public int heroBonusCoins;

        /// <summary>
        /// Null when not sent, and ToString then prints nothing after "winTime=".
        /// </summary>
        [ProtoMember(32)]
        [DataModelProperty(32, "wintm", true)]
        public int? winTime;

        [ProtoMember(33)]
        [DataModelProperty(33, "coinsfs")]
        public int warCoinsForSale;

        [ProtoMember(34)]
        [DataModelProperty(34, "cfstm")]
        public int warCoinsForSaleTime;

        [ProtoMember(35)]
        [DataModelProperty(35, "tmup", true)]
        public bool? timeIsUp;

        public override string ToString() {
            // shareToken is wrapped in single quotes, so a null or empty token shows as '' rather
            // than vanishing between commas.
            return "PartialGroupWarFinishedProtocolModel{" +
                   "ourGroup=" + ourGroup +
                   ", opponentGroup=" + opponentGroup +
                   ", win=" + win +
                   ", warCoins=" + warCoins +
                   ", money=" + money +
                   ", cooldownTime=" + cooldownTime +
                   ", status=" + status +
                   ", shareToken='" + shareToken + '\'' +
                   ", shareReward=" + shareReward +
                   ", groupBonusCoins=" + groupBonusCoins +
                   ", heroBonusCoins=" + heroBonusCoins +
                   ", winTime=" + winTime +
                   ", warCoinsForSale=" + warCoinsForSale +
                   ", warCoinsForSaleTime=" + warCoinsForSaleTime +
                   ", timeIsUp=" + timeIsUp +
                   "} " + base.ToString();
        }
    }
}
