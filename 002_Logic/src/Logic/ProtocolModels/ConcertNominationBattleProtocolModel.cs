/*
 * Links a nomination winner to a battle using two ints. winnerId is sent under key "hid" and
 * battleId under "bid", and both are 0 when unset.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertNominationBattleProtocolModel : AbstractData
	{
		public ConcertNominationBattleProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertNominationBattleProtocolModel{winnerId=" + winnerId + ", battleId=" + battleId + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "hid", false, false, false, false)]
		public int winnerId;

		[DataModelProperty(2, "bid", false, false, false, false)]
		[ProtoMember(2)]
		public int battleId;
	}
}
