/*
 * Joins a hero id with two HeroBaseProtocolModel stat sets, heroBase and heroActual. Both are
 * written by protobuf-net as nested messages under tags 2 and 3.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroBodyProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", false, false, true, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int id;

        [DataModelProperty(2, "base", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public HeroBaseProtocolModel heroBase;

        [DataModelProperty(3, "actual", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public HeroBaseProtocolModel heroActual;

        /// <summary>
        /// Each nested stat set prints through its own ToString, so the output contains
        /// HeroBaseProtocolModel{...} twice; a null set prints as empty.
        /// </summary>
        public override string ToString()
        {
            return "HeroBodyProtocolModel{" +
                   "id=" + id +
                   ", heroBase=" + heroBase +
                   ", heroActual=" + heroActual +
                   '}';
        }
    }
}
