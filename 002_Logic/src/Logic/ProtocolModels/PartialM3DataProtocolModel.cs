/*
 * Holds match-3 values as standalone AbstractData: coins, scores, cooldown and exchange, all ints
 * under protobuf fields 1 to 4. PartialM3ProtocolModel wraps it.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PartialM3DataProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "coins")]
        public int match3Coins;

        [ProtoMember(2)]
        [DataModelProperty(2, "score")]
        public int match3Scores;

        /// <summary>
        /// Zero values are skipped by protobuf-net on write and read back as zero.
        /// </summary>
        [ProtoMember(3)]
        [DataModelProperty(3, "next")]
        public int match3CoolDown;

        [ProtoMember(4)]
        [DataModelProperty(4, "ex")]
        public int exchange;

        public override string ToString() {
            return "PartialM3DataProtocolModel{" +
                   "match3Coins=" + match3Coins +
                   ", match3Scores=" + match3Scores +
                   ", match3CoolDown=" + match3CoolDown +
                   ", exchange=" + exchange +
                   '}';
        }
    }
}
