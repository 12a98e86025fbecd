/*
 * Identifies a hero briefly by id, name, class id, level, sex and group id. All six are
 * protobuf-net members under tags 1 to 6 with one- to four-letter DataModel keys.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroInfoProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int id;

        [DataModelProperty(2, "n", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public string name;

        [DataModelProperty(3, "c", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public int classId;

        [DataModelProperty(4, "l", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public int level;

        /// <summary>
        /// sex is a signed byte in -128 to 127; ToString prints it as a number, not a label.
        /// </summary>
        [DataModelProperty(5, "sex", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public sbyte sex;

        [DataModelProperty(6, "grId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(6)]
        public int groupId;

        /// <summary>
        /// The name is single-quoted, so a null name gives name=''; the other values print as plain
        /// numbers.
        /// </summary>
        public override string ToString()
        {
            return "HeroInfoProtocolModel{" +
                   "id=" + id +
                   ", name='" + name + '\'' +
                   ", classId=" + classId +
                   ", level=" + level +
                   ", sex=" + sex +
                   ", groupId=" + groupId +
                   '}';
        }
    }
}
