/*
 * NPC battle result with required battle data, plus an optional winner flag, reward and managed
 * battle data. The managed data is a ManagedBattleDataProtocolModel, which carries the checkpoint
 * and split lists defined in this module.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class BattleNpcResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "battleData", false, true, false, false)]
        public BattleDataProtocolModel battleData;

        /// <summary>
        /// Unlike the winner in the fight response, this attribute carries no trailing string.
        /// </summary>
        [DataModelProperty(2, "wr", true, false, false, false)]
        [ProtoMember(2)]
        public bool? winner;

        [ProtoMember(3)]
        [DataModelProperty(3, "reward", true, false, false, false)]
        public ScriptPrizeProtocolModel reward;

        [ProtoMember(4)]
        [DataModelProperty(4, "managedBattleData", true, true, false, false)]
        public ManagedBattleDataProtocolModel managedBattleData;

        public override string ToString()
        {
            return "BattleNpcResponseProtocolModel{" + "battleData=" + battleData + ", winner=" + winner + ", reward=" +
                   reward + ", managedBattleData=" + managedBattleData + '}';
        }
    }
}
