/*
 * Pairs one AbilityProtocolModel with a list of HeroAbilityItemProtocolModel entries, both
 * serialized by protobuf-net as nested messages.
 */
using System.Collections.Generic;
using proto.protobuf.util;
using ProtoBuf;
using UnityEngine;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class HeroAbilityProtocolModel : AbstractData
    {
        [DataModelProperty(1, "ability", false, true, false, false)]
        [global::ProtoBuf.ProtoMember(1)]
        public AbilityProtocolModel ability;

        /// <summary>
        /// Tag 20 is this list's wire identifier; the gap after tag 1 has no effect on encoding,
        /// but renumbering either member stops data already written with the old tag from mapping
        /// here.
        /// </summary>
        [DataModelProperty(20, "aditm", true, false, false, false)]
        [global::ProtoBuf.ProtoMember(20)]
        public List<HeroAbilityItemProtocolModel> additionalItems;

        /// <summary>
        /// The nested ability prints through its own ToString, while the list prints its type name
        /// rather than its items.
        /// </summary>
        public override string ToString()
        {
            return "HeroAbilityProtocolModel{" +
                   "ability=" + ability +
                   ", additionalItems=" + additionalItems +
                   '}';
        }

    }
}
