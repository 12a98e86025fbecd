/*
 * Records the winner, battle and nomination ids of one concert result, with the prize nested as a
 * ConcertWinnerPrizeProtocolModel that protobuf-net writes as an embedded message under tag 4.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract, DataModel]
    public sealed class ConcertWinnerProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "wid", false, false, false, false)]
        public int winnerId;
        [ProtoMember(2), DataModelProperty(2, "bid", false, false, false, false)]
        public int battleId;
        [DataModelProperty(3, "rid", false, false, false, false), ProtoMember(3)]
        public int nominationId;
        [ProtoMember(4), DataModelProperty(4, "prize", true, true, false, false)]
        public ConcertWinnerPrizeProtocolModel prize;

        public override string ToString()
        {
            // The prize is printed through its own ToString, and a null prize prints as prize=
            // with nothing after it.
            return "ConcertWinnerProtocolModel{winnerId=" + winnerId + ", battleId=" + battleId + ", nominationId=" + nominationId + ", prize=" + prize + '}';
        }
    }
}
