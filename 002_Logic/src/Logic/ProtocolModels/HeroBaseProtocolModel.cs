/*
 * Holds six core hero stats: strength, dexterity, vitality and talent as int, and critical chance
 * and mana max as short. HeroBodyProtocolModel nests this type twice, once as base values and once
 * as actual values. Each stat is a protobuf-net member under tags 1 to 6.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroBaseProtocolModel : AbstractData
    {
        /// <summary>
        /// As plain ints, an absent stat reads back as 0, so a stat that was never sent looks the
        /// same as a real zero.
        /// </summary>
        [DataModelProperty(1, "str", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int strength;

        [DataModelProperty(2, "dex", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int dexterity;

        [DataModelProperty(3, "vit", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public int vitality;

        [DataModelProperty(4, "talent", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public int talent;

        /// <summary>
        /// criticalChance and manaMax are short, so they hold only -32768 to 32767; larger values
        /// need a wider type.
        /// </summary>
        [DataModelProperty(5, "crit", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public short criticalChance;

        [DataModelProperty(6, "mnMax", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(6)]
        public short manaMax;

        /// <summary>
        /// Prints every stat in declaration order, for example "strength=10, dexterity=8, ...,
        /// manaMax=50".
        /// </summary>
        public override string ToString()
        {
            return "HeroBaseProtocolModel{" +
                   "strength=" + strength +
                   ", dexterity=" + dexterity +
                   ", vitality=" + vitality +
                   ", talent=" + talent +
                   ", criticalChance=" + criticalChance +
                   ", manaMax=" + manaMax +
                   '}';
        }

    }
}
