/*
 * Concert result data that bundles the core result object with optional grand-prix and nomination
 * sections, a top table, the hero the result belongs to along with that hero's level and group
 * details, a team id list, a subgroup and battle headers. Several sections nest other models from
 * this folder. For example, grandPris holds a ConcertGrandPriDataProtocolModel whose teams are
 * ConcertGrandPriTeamMemberProtocolModel rows.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertResultDataProtocolModel : AbstractData
	{
		public ConcertResultDataProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertResultDataProtocolModel{concertResult=" + concertResult + ", grandPris=" + grandPris + ", nominations=" + nominations + ", tops=" + tops + ", resultHeroId=" + resultHeroId + ", heroName='" + heroName + '\'' + ", level=" + level + ", groupId=" + groupId + ", groupName='" + groupName + '\'' + ", emblem=" + emblem + ", team=" + team + ", subGroup=" + subGroup + ", battles=" + battles + '}';
		}

		[DataModelProperty(1, "concertResult", false, true, false, false)]
		[ProtoMember(1)]
		public ConcertResultProtocolModel concertResult;

		[DataModelProperty(2, "gp", true, false, false, false)]
		[ProtoMember(2)]
		public ConcertGrandPriDataProtocolModel grandPris;

		[DataModelProperty(3, "nmns", true, false, false, false)]
		[ProtoMember(3)]
		public List<ConcertNominationDataProtocolModel> nominations;

		[DataModelProperty(4, "top", true, false, false, false)]
		[ProtoMember(4)]
		public List<ConcertTopRowProtocolModel> tops;

		[DataModelProperty(5, "hid", false, false, false, false)]
		[ProtoMember(5)]
		public int resultHeroId;

		[DataModelProperty(6, "name", true, false, false, false)]
		[ProtoMember(6)]
		public string heroName;

		/// <summary>
		/// level and groupId are nullable, so ToString prints a missing value as empty, e.g.
		/// "level=, groupId=".
		/// </summary>
		[DataModelProperty(7, "lvl", true, false, false, false)]
		[ProtoMember(7)]
		public int? level;

		[ProtoMember(8)]
		[DataModelProperty(8, "grId", true, false, false, false)]
		public int? groupId;

		[ProtoMember(9)]
		[DataModelProperty(9, "gn", true, false, false, false)]
		public string groupName;

		[ProtoMember(10)]
		[DataModelProperty(10, "em", true, false, false, false)]
		public GroupEmblemProtocolModel emblem;

		/// <summary>
		/// Protobuf tags jump from 10 to 20 and then to 30. Each field is identified on the wire by
		/// its tag, not by declaration order, so existing tags must not be renumbered.
		/// </summary>
		[DataModelProperty(20, "team", true, false, false, false)]
		[ProtoMember(20)]
		public List<int> team;

		[ProtoMember(21)]
		[DataModelProperty(21, "gsub", true, false, false, false)]
		public sbyte? subGroup;

		[ProtoMember(30)]
		[DataModelProperty(30, "fts", true, false, false, false)]
		public List<BattleHeaderConcertEnemyProtocolModel> battles;
	}
}
