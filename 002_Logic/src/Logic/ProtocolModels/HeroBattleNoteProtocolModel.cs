/*
 * Records one battle entry for a hero. It holds a time id and battle id, the fighter's id, group
 * id, name and group name, and winner and attacker flags. It also holds the experience, money,
 * stars and fame from that battle. All twelve values are protobuf-net members under tags 1 to 12,
 * and each carries a DataModel key. The field names do not always match their keys, for example
 * fighterId under "hid".
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroBattleNoteProtocolModel : AbstractData
    {
        [DataModelProperty(1, "tm", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int timeId;

        [DataModelProperty(2, "bid", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int battleId;

        [DataModelProperty(3, "hid", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public int fighterId;

        [DataModelProperty(4, "grId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public int fighterGroupId;

        /// <summary>
        /// Neither name has an initializer, so either can be null when absent. ToString then shows
        /// it as an empty quoted value.
        /// </summary>
        [DataModelProperty(5, "n", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public string fighterName;

        [DataModelProperty(6, "gn", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(6)]
        public string fighterGroupName;

        /// <summary>
        /// Two independent bools, so all four combinations of winner and attacker can be
        /// represented.
        /// </summary>
        [DataModelProperty(7, "wr", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(7)]
        public bool winner;

        [DataModelProperty(8, "at", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(8)]
        public bool attacker;

        /// <summary>
        /// experience, stars and fame are short, limited to -32768 to 32767, while money is an int
        /// with the full 32-bit range.
        /// </summary>
        [DataModelProperty(9, "exp", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(9)]
        public short experience;

        [DataModelProperty(10, "money", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(10)]
        public int money;

        [DataModelProperty(11, "stars", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(11)]
        public short stars;

        [DataModelProperty(12, "fame", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(12)]
        public short fame;

        /// <summary>
        /// Bools print as True or False and names are single-quoted. For example, a win as defender
        /// gives "winner=True, attacker=False".
        /// </summary>
        public override string ToString()
        {
            return "HeroBattleNoteProtocolModel{" +
                   "timeId=" + timeId +
                   ", battleId=" + battleId +
                   ", fighterId=" + fighterId +
                   ", fighterGroupId=" + fighterGroupId +
                   ", fighterName='" + fighterName + '\'' +
                   ", fighterGroupName='" + fighterGroupName + '\'' +
                   ", winner=" + winner +
                   ", attacker=" + attacker +
                   ", experience=" + experience +
                   ", money=" + money +
                   ", stars=" + stars +
                   ", fame=" + fame +
                   '}';
        }

    }
}
