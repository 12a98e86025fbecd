/*
 * Holds one extra item attached to a hero ability as three ints. protobuf-net serializes them
 * under tags 1 to 3, and DataModelProperty gives each the same number plus a short key.
 * HeroAbilityProtocolModel keeps a list of these.
 */
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroAbilityItemProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public int itemId;

        [DataModelProperty(2, "t", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(2)]
        public int itemType;

        [DataModelProperty(3, "adl", false, false, false, false)]
        [global::ProtoBuf.ProtoMember(3)]
        public int additionalLevel;

        /// <summary>
        /// Prints all three ints in declaration order, for example
        /// "HeroAbilityItemProtocolModel{itemId=5, itemType=2, additionalLevel=0}".
        /// </summary>
        public override string ToString()
        {
            return "HeroAbilityItemProtocolModel{" +
                   "itemId=" + itemId +
                   ", itemType=" + itemType +
                   ", additionalLevel=" + additionalLevel +
                   '}';
        }
    }
}
