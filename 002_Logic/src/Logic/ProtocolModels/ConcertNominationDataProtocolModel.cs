/*
 * One concert nomination: its int id, its prize, and a list of
 * ConcertNominationBattleProtocolModel winner-and-battle pairs. The list field is named teams, but
 * its elements are nomination battles, and its key is "team".
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertNominationDataProtocolModel : AbstractData
	{
		public ConcertNominationDataProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertNominationDataProtocolModel{nominationId=" + nominationId + ", prize=" + prize + ", teams=" + teams + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int nominationId;

		[ProtoMember(2)]
		[DataModelProperty(2, "prize", false, true, false, false)]
		public ConcertWinnerPrizeProtocolModel prize;

		[DataModelProperty(3, "team", true, false, false, false)]
		[ProtoMember(3)]
		public List<ConcertNominationBattleProtocolModel> teams;
	}
}
