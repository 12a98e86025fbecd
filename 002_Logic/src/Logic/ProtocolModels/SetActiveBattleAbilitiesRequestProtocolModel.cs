/*
 * Request carrying a list of ability-to-slot assignments under key "aa", the same key and element
 * type that the active abilities response uses.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class SetActiveBattleAbilitiesRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "aa", false, false, false, false)]
        [ProtoMember(1)]
        public List<ActiveBattleAbilitySlotProtocolModel> activeAbilities;

        public override string ToString()
        {
            return "SetActiveBattleAbilitiesRequestProtocolModel{" + "activeAbilities=" + activeAbilities + '}';
        }
    }
}
