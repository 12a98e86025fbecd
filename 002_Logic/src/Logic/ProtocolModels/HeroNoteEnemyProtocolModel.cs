/*
 * Pairs a hero id with a comment string for an enemy note, under protobuf-net tags 1 and 2. It
 * mirrors the blacklist and friend note models.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroNoteEnemyProtocolModel : AbstractData
    {
        [DataModelProperty(1, "hid", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int heroId;

        /// <summary>
        /// The DataModel key is "desc" even though the field is named comment.
        /// </summary>
        [DataModelProperty(2, "desc", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public string comment;

        /// <summary>
        /// A null comment prints as comment=''.
        /// </summary>
        public override string ToString()
        {
            return "HeroNoteEnemyProtocolModel{" +
                   "heroId=" + heroId +
                   ", comment='" + comment + '\'' +
                   '}';
        }
    }
}
