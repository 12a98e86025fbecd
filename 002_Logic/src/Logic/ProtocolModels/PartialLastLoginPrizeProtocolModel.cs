/*
 * Describes one last-login prize as standalone AbstractData with four nullable parts: money,
 * stars, an item flag and mech reward coins, as protobuf fields 1 to 4.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PartialLastLoginPrizeProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "wm", true)]
        public int? money;

        [ProtoMember(2)]
        [DataModelProperty(2, "ws", true)]
        public int? stars;

        [ProtoMember(3)]
        [DataModelProperty(3, "witm", true)]
        public bool? item;

        [ProtoMember(4)]
        [DataModelProperty(4, "wmrc", true)]
        public int? mechRewardCoins;

        public override string ToString() {
            // Appends no base text and closes with a char brace, and fields without a value print
            // as nothing.
            return "PartialLastLoginPrizeProtocolModel{" +
                   "money=" + money +
                   ", stars=" + stars +
                   ", item=" + item +
                   ", mechRewardCoins=" + mechRewardCoins +
                   '}';
        }
    }
}
