/*
 * Describes one group-war battle as a partial response. It carries the two members, each side's
 * coin count, the win flag, the battle id, and optional revenge ids with a revenge time. Every
 * field is a protobuf member numbered 20 to 27, under DataModel number 16.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(16)]
    public sealed class PartialGroupWarBattleProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "at")]
        public GroupWarMemberProtocolModel attacker;

        [ProtoMember(21)]
        [DataModelProperty(21, "df")]
        public GroupWarMemberProtocolModel defender;

        /// <summary>
        /// Plain ints read back as 0 when absent, because protobuf-net skips default values when
        /// writing, so a zero count and a missing one look the same.
        /// </summary>
        [ProtoMember(22)]
        [DataModelProperty(22, "atc")]
        public int attackerCoins;

        [ProtoMember(23)]
        [DataModelProperty(23, "dfc")]
        public int defenderCoins;

        [ProtoMember(24)]
        [DataModelProperty(24, "win")]
        public bool win;

        [ProtoMember(25)]
        [DataModelProperty(25, "bid")]
        public int battleId;

        [ProtoMember(26)]
        [DataModelProperty(26, "rvids", true)]
        public List<int> revengre;

        /// <summary>
        /// Nullable, so an absent time stays distinct from zero, and protobuf-net writes nothing
        /// when it has no value.
        /// </summary>
        [ProtoMember(27)]
        [DataModelProperty(27, "rvtm", true)]
        public long? revengreTime;

        public override string ToString() {
            return "PartialGroupWarBattleProtocolModel{" +
                   "attacker=" + attacker +
                   ", defender=" + defender +
                   ", attackerCoins=" + attackerCoins +
                   ", defenderCoins=" + defenderCoins +
                   ", win=" + win +
                   ", battleId=" + battleId +
                   ", revengre=" + revengre +
                   ", revengreTime=" + revengreTime +
                   "} " + base.ToString();
        }
    }
}
