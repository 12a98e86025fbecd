/*
 * Holds a collection bonus as up to four optional stat values. HeroCollectionProtocolModel uses
 * this type for both its current and next bonus.
 */
using System;
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroCollectionBonusProtocolModel : AbstractData
    {
        /// <summary>
        /// Nullable&lt;int&gt; lets an unset stat differ from zero. protobuf-net writes a nullable
        /// member only when it has a value, so a bonus of 0 is still sent and an unset one reads
        /// back as null.
        /// </summary>
        [DataModelProperty(1, "str", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public Nullable<int> strength;

        [DataModelProperty(2, "dex", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public Nullable<int> dexterity;

        [DataModelProperty(3, "vit", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public Nullable<int> vitality;

        [DataModelProperty(4, "talent", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public Nullable<int> talent;

        /// <summary>
        /// A null stat concatenates as nothing, so a bonus with only dexterity 3 prints "strength=,
        /// dexterity=3, vitality=, talent=".
        /// </summary>
        public override string ToString()
        {
            return "HeroCollectionBonusProtocolModel{" +
                   "strength=" + strength +
                   ", dexterity=" + dexterity +
                   ", vitality=" + vitality +
                   ", talent=" + talent +
                   '}';
        }

    }
}
