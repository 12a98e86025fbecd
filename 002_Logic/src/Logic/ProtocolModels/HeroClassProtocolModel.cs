/*
 * Describes a hero class by name, numeric id, label and two resource id strings, one male and one
 * female. All five are protobuf-net members under tags 1 to 5. Note that id sits at tag 2 even
 * though it is declared after name.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroClassProtocolModel : AbstractData
    {
        [DataModelProperty(1, "name", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public string name;

        [DataModelProperty(2, "id", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int id;

        [DataModelProperty(3, "label", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public string label;

        /// <summary>
        /// The field names are longer than their DataModel keys "maleResId" and "femaleResId".
        /// Renaming a field leaves its key and tag as they are.
        /// </summary>
        [DataModelProperty(4, "maleResId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public string maleResourceId;

        [DataModelProperty(5, "femaleResId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public string femaleResourceId;

        /// <summary>
        /// All four strings are single-quoted, so a null label prints as label=''; id is the only
        /// number shown unquoted.
        /// </summary>
        public override string ToString()
        {
            return "HeroClassProtocolModel{" +
                   "name='" + name + '\'' +
                   ", id=" + id +
                   ", label='" + label + '\'' +
                   ", maleResourceId='" + maleResourceId + '\'' +
                   ", femaleResourceId='" + femaleResourceId + '\'' +
                   '}';
        }
    }
}
