/*
 * Holds tutorial and conversion flags as sbyte arrays, plus an experience value and a daily
 * experience limit. They are serialized by protobuf-net under tags 1 to 4.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroConversionProtocolModel : AbstractData
    {
        /// <summary>
        /// Each array element is a signed byte in -128 to 127; an absent array stays null because
        /// there is no initializer.
        /// </summary>
        [DataModelProperty(1, "ttr", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public sbyte[] tutorials;

        [DataModelProperty(2, "cnv", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public sbyte[] conversionFlags;

        /// <summary>
        /// dailyExpLimit uses the same key "dexp" as the field in HeroHeaderProtocolModel, but here
        /// it sits under tag 4.
        /// </summary>
        [DataModelProperty(3, "exp", false, false, true, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public int experience;

        [DataModelProperty(4, "dexp", false, false, true, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public int dailyExpLimit;

        /// <summary>
        /// The arrays print as their type name, "System.SByte[]", so flag contents do not appear in
        /// the output.
        /// </summary>
        public override string ToString()
        {
            return "HeroConversionProtocolModel{" +
                   "tutorials=" + tutorials +
                   ", conversionFlags=" + conversionFlags +
                   ", experience=" + experience +
                   ", dailyExpLimit=" + dailyExpLimit +
                   '}';
        }

    }
}
