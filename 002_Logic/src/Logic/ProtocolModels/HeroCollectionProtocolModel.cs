/*
 * Describes one hero collection through protobuf-net members under tags 1 to 7. They are its id
 * and total, a list of item counts, the current and next bonus as
 * HeroCollectionBonusProtocolModel, and two string-keyed maps of ObjectValue hints, one for now
 * and one for next. The paired members have the same types and differ only by tag and key.
 */
using System.Collections.Generic;
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroCollectionProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int id;

        [DataModelProperty(2, "ttl", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int total;

        /// <summary>
        /// itemsCount has no initializer, so it is null until assigned or filled during
        /// deserialization; check it before iterating.
        /// </summary>
        [DataModelProperty(3, "c", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public List<int> itemsCount;

        [DataModelProperty(4, "bonus", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public HeroCollectionBonusProtocolModel bonus;

        [DataModelProperty(5, "next", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public HeroCollectionBonusProtocolModel nextBonus;

        /// <summary>
        /// protobuf-net writes a dictionary as a sequence of key/value entries. hints and hintsNext
        /// share a type, and only tags 6 and 7 keep them apart on the wire.
        /// </summary>
        [DataModelProperty(6, "hint", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(6)]
        public Dictionary<string, ObjectValue> hints;

        [DataModelProperty(7, "hintNext", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(7)]
        public Dictionary<string, ObjectValue> hintsNext;

        /// <summary>
        /// Nested bonuses print their own fields. The list and both maps print their type names
        /// rather than their entries, and a null member prints as empty.
        /// </summary>
        public override string ToString()
        {
            return "HeroCollectionProtocolModel{" +
                   "id=" + id +
                   ", total=" + total +
                   ", itemsCount=" + itemsCount +
                   ", bonus=" + bonus +
                   ", nextBonus=" + nextBonus +
                   ", hints=" + hints +
                   ", hintsNext=" + hintsNext +
                   '}';
        }

    }
}
