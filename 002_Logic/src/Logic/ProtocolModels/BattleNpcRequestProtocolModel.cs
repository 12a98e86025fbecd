/*
 * Request naming a region id and an optional NPC id; npcId is nullable, so it can be left null
 * when no NPC id is given.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class BattleNpcRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "r", false, false, false, false, "0")]
        [ProtoMember(1)]
        public int regionId;

        [DataModelProperty(2, "npc", true, false, false, false, "0")]
        [ProtoMember(2)]
        public int? npcId;

        public override string ToString()
        {
            return "BattleNpcRequestProtocolModel{" + "regionId=" + regionId + ", npcId=" + npcId + '}';
        }
    }
}
