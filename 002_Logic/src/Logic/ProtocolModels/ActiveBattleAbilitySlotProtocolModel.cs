/*
 * Message binding one ability id (key "aid", field 1) to one slot id (key "sid", field 2); the
 * active abilities response and the set request in this module hold lists of it.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ActiveBattleAbilitySlotProtocolModel : AbstractData
    {
        [DataModelProperty(1, "aid", false, false, false, false)]
        [ProtoMember(1)]
        public int abilityId;

        [DataModelProperty(2, "sid", false, false, false, false)]
        [ProtoMember(2)]
        public int slotId;

        public override string ToString()
        {
            return "ActiveBattleAbilitySlotProtocolModel{" + "abilityId=" + abilityId + ", slotId=" + slotId + '}';
        }
    }
}
