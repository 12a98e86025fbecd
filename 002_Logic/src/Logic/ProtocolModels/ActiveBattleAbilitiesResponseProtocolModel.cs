/*
 * Message pairing a list of ability-to-slot assignments (key "aa") with a list of integer ability
 * ids (key "va"), each numbered the same for protobuf and the data model.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ActiveBattleAbilitiesResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "aa", false, false, false, false)]
        [ProtoMember(1)]
        public List<ActiveBattleAbilitySlotProtocolModel> activeAbilities;

        [DataModelProperty(2, "va", false, false, false, false)]
        [ProtoMember(2)]
        public List<int> validAbilities;

        /// <summary>
        /// Both lists are concatenated through List&lt;T&gt;.ToString, so the text shows their type
        /// names rather than their items.
        /// </summary>
        public override string ToString()
        {
            return "ActiveBattleAbilitiesResponseProtocolModel{" + "activeAbilities=" + activeAbilities +
                   ", validAbilities=" + validAbilities + '}';
        }
    }
}
