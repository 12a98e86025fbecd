/*
 * Grand-prix section of a concert result: an optional prize, a list of team entries, a group name
 * and a subgroup. Wire keys are short ("team", "gn", "gsub"), while the fields are named teams,
 * groupName and subGroup. subGroup is a nullable sbyte, so it holds -128 to 127 or null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertGrandPriDataProtocolModel : AbstractData
	{
		public ConcertGrandPriDataProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertGrandPriDataProtocolModel{prize=" + prize + ", teams=" + teams + ", groupName='" + groupName + '\'' + ", subGroup=" + subGroup + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "prize", true, true, false, false)]
		public ConcertWinnerPrizeProtocolModel prize;

		[ProtoMember(2)]
		[DataModelProperty(2, "team", true, false, false, false)]
		public List<ConcertGrandPriTeamMemberProtocolModel> teams;

		[DataModelProperty(3, "gn", true, false, false, false)]
		[ProtoMember(3)]
		public string groupName;

		[ProtoMember(4)]
		[DataModelProperty(4, "gsub", true, false, false, false)]
		public sbyte? subGroup;
	}
}
