/*
 * One concert team entry: a team id, a subgroup stored as a plain sbyte, and a list of ints under
 * key "team". Unlike in the grand-prix model, subGroup here is not nullable, so an unset value is
 * 0.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertTeamDataProtocolModel : AbstractData
	{
		public ConcertTeamDataProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertTeamDataProtocolModel{teamId=" + teamId + ", subGroup=" + subGroup + ", team=" + team + '}';
		}

		[DataModelProperty(1, "tid", false, false, false, false)]
		[ProtoMember(1)]
		public int teamId;

		[DataModelProperty(2, "gsub", false, false, false, false)]
		[ProtoMember(2)]
		public sbyte subGroup;

		[DataModelProperty(3, "team", false, false, false, false)]
		[ProtoMember(3)]
		public List<int> team;
	}
}
