/*
 * Carries the values used when creating a hero. These are four optional starting stats, an
 * optional ability id and item id, and lists of equipment values (short) and colors (sbyte). All
 * eight are protobuf-net members under tags 1 to 8. Every member can be absent: the scalars are
 * Nullable and the lists have no initializer.
 */
using System;
using System.Collections.Generic;
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroCreateDataProtocolModel : AbstractData
    {
        /// <summary>
        /// An unset stat is not written by protobuf-net and reads back as null, while an explicit 0
        /// is kept. For example, str=0 and dex=null stay distinct after a round trip.
        /// </summary>
        [DataModelProperty(1, "str", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public Nullable<int> str;

        [DataModelProperty(2, "dex", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public Nullable<int> dex;

        [DataModelProperty(3, "vit", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public Nullable<int> vit;

        [DataModelProperty(4, "talent", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public Nullable<int> talent;

        [DataModelProperty(5, "aid", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public Nullable<int> abilityId;

        [DataModelProperty(6, "iid", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(6)]
        public Nullable<int> itemId;

        /// <summary>
        /// equip holds 16-bit values and colors holds 8-bit signed values in -128 to 127. Both
        /// lists stay null unless assigned or filled during deserialization.
        /// </summary>
        [DataModelProperty(7, "equip", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(7)]
        public List<short> equip;

        [DataModelProperty(8, "colors", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(8)]
        public List<sbyte> colors;

        /// <summary>
        /// Null nullables print as empty, as in "abilityId=, itemId=7". Lists print their type
        /// name, not their elements.
        /// </summary>
        public override string ToString()
        {
            return "HeroCreateDataProtocolModel{" +
                   "str=" + str +
                   ", dex=" + dex +
                   ", vit=" + vit +
                   ", talent=" + talent +
                   ", abilityId=" + abilityId +
                   ", itemId=" + itemId +
                   ", equip=" + equip +
                   ", colors=" + colors +
                   '}';
        }
    }
}
