/*
 * Describes one equipment piece by an optional type (short) and an optional color (sbyte), under
 * protobuf-net tags 1 and 2.
 */
using System;
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroEquipProtocolModel : AbstractData
    {
        [DataModelProperty(1, "tn", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public Nullable<short> equipType;

        [DataModelProperty(2, "cl", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public Nullable<sbyte> equipColor;

        /// <summary>
        /// A missing value prints as empty, so a piece with type 12 and no color gives
        /// "equipType=12, equipColor=".
        /// </summary>
        public override string ToString()
        {
            return "HeroEquipProtocolModel{" +
                   "equipType=" + equipType +
                   ", equipColor=" + equipColor +
                   '}';
        }
    }
}
