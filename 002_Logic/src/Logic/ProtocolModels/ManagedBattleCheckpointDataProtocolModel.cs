/*
 * One checkpoint of a managed battle: a command number with two ability prototype ids, one named
 * plainly and one marked as real, stored as separate fields. Instances are collected in
 * ManagedBattleDataProtocolModel.checkpoints.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ManagedBattleCheckpointDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "cn", false, false, false, false)]
        [ProtoMember(1)]
        public int commandNum;

        [DataModelProperty(2, "apid", false, false, false, false)]
        [ProtoMember(2)]
        public int abilityProtoId;

        [DataModelProperty(3, "rapid", false, false, false, false)]
        [ProtoMember(3)]
        public int realAbilityProtoId;

        public override string ToString()
        {
            return "ManagedBattleCheckpointDataProtocolModel{" + "commandNum=" + commandNum + ", abilityProtoId=" +
                   abilityProtoId + ", realAbilityProtoId=" + realAbilityProtoId + '}';
        }
    }
}
