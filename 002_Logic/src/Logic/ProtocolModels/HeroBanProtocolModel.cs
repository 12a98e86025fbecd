/*
 * Holds a hero ban as an end time, a period and a description text, serialized by protobuf-net
 * under tags 1 to 3.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroBanProtocolModel : AbstractData
    {
        /// <summary>
        /// The DataModel key "utt" does not follow the field name; renaming the field changes
        /// neither this key nor the tag.
        /// </summary>
        [DataModelProperty(1, "utt", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int endTime;

        [DataModelProperty(2, "period", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int period;

        [DataModelProperty(3, "desc", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public string description;

        /// <summary>
        /// The description is wrapped in single quotes, and a null description concatenates as
        /// empty, giving description=''.
        /// </summary>
        public override string ToString()
        {
            return "HeroBanProtocolModel{" +
                   "endTime=" + endTime +
                   ", period=" + period +
                   ", description='" + description + '\'' +
                   '}';
        }

    }
}
