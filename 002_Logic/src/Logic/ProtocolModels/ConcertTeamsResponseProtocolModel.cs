/*
 * Response listing concert teams as ConcertTeamDataProtocolModel entries under key "teams", along
 * with the server time as a long under "tm". The list starts null until it is filled.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertTeamsResponseProtocolModel : AbstractData
	{
		public ConcertTeamsResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertTeamsResponseProtocolModel{teams=" + teams + ", serverTime=" + serverTime + '}';
		}

		[DataModelProperty(1, "teams", false, false, false, false)]
		[ProtoMember(1)]
		public List<ConcertTeamDataProtocolModel> teams;

		[DataModelProperty(2, "tm", false, false, false, false)]
		[ProtoMember(2)]
		public long serverTime;
	}
}
