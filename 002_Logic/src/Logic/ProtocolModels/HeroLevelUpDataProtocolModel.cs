/*
 * Holds level-up values: four stat ints, an ability id, a master id and a max value, under
 * protobuf-net tags 1 to 7. Unlike the Nullable stats in HeroCreateDataProtocolModel, these are
 * plain ints. An absent value here therefore reads back as 0, not null.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroLevelUpDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "str", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int str;

        [DataModelProperty(2, "dex", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int dex;

        [DataModelProperty(3, "vit", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public int vit;

        [DataModelProperty(4, "talent", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(4)]
        public int talent;

        /// <summary>
        /// abilityId is stored under the DataModel key "protoId". Renaming the field changes
        /// neither this key nor tag 5.
        /// </summary>
        [DataModelProperty(5, "protoId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(5)]
        public int abilityId;

        [DataModelProperty(6, "masterId", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(6)]
        public int masterId;

        [DataModelProperty(7, "max", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(7)]
        public int max;

        /// <summary>
        /// Prints all seven ints in declaration order, for example "str=1, dex=0, vit=2, talent=0,
        /// abilityId=0, masterId=0, max=3".
        /// </summary>
        public override string ToString()
        {
            return "HeroLevelUpDataProtocolModel{" +
                   "str=" + str +
                   ", dex=" + dex +
                   ", vit=" + vit +
                   ", talent=" + talent +
                   ", abilityId=" + abilityId +
                   ", masterId=" + masterId +
                   ", max=" + max +
                   '}';
        }
    }
}
