/*
 * Pairs a hero id with a comment string for a blacklist entry, under protobuf-net tags 1 and 2. It
 * has the same shape as the enemy and friend note models but is a separate type.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroNoteBlackListProtocolModel : AbstractData
    {
        [DataModelProperty(1, "hid", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int heroId;

        /// <summary>
        /// The field is named comment, while its DataModel key is "desc".
        /// </summary>
        [DataModelProperty(2, "desc", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public string comment;

        /// <summary>
        /// A null comment prints as comment=''.
        /// </summary>
        public override string ToString()
        {
            return "HeroNoteBlackListProtocolModel{" +
                   "heroId=" + heroId +
                   ", comment='" + comment + '\'' +
                   '}';
        }

    }
}
