/*
 * Fight result message: required battle data in field 1, plus an optional winner flag, reward and
 * AtomicGameProtocolModel state in fields 2 to 4.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel]
    public sealed class AtomicFightResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "battleData", false, true, false, false)]
        [ProtoMember(1)]
        public BattleDataProtocolModel battleData;

        /// <summary>
        /// Nullable, so it can hold true, false or nothing; a null value prints as empty text in
        /// ToString, and the attribute carries the string "false" beside it.
        /// </summary>
        [DataModelProperty(2, "wr", true, false, false, false, "false")]
        [ProtoMember(2)]
        public bool? winner;

        [DataModelProperty(3, "reward", true, false, false, false)]
        [ProtoMember(3)]
        public ScriptPrizeProtocolModel reward;

        [DataModelProperty(4, "game", true, false, false, false)]
        [ProtoMember(4)]
        public AtomicGameProtocolModel game;

        public override string ToString()
        {
            return "AtomicFightResponseProtocolModel{" + "battleData=" + battleData + ", winner=" + winner + ", reward=" +
                   reward + ", game=" + game + '}';
        }
    }
}
