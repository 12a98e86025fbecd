/*
 * Holds the state of one map region: its owner class and group, a state-change time, the current
 * and next bonus ids, the hero's and group's scores and coin reward, three top lists and the
 * region bonuses. The plain ints are always present and default to 0. The nullable ints and the
 * four lists may be null, so readers must check them before use. The nested rows are
 * MapTopDataProtocolModel and RegionRewardProtocolModel objects.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RegionMapDataProtocolModel : AbstractData
	{
		/// <summary>
		/// Protobuf field numbers 1 to 14 equal the DataModelProperty indexes, and renumbering
		/// either breaks regions that are already encoded.
		/// </summary>
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int regionId;

		[DataModelProperty(2, "owner", false, false, false, false), ProtoMember(2)]
		public int ownerClassId;

		[DataModelProperty(3, "group", false, false, false, false), ProtoMember(3)]
		public int ownerGroupId;

		[DataModelProperty(4, "gname", true, false, false, false), ProtoMember(4)]
		public string groupName;

		[DataModelProperty(5, "tm", false, false, false, false), ProtoMember(5)]
		public int nextStateChangeTime;

		[DataModelProperty(6, "nb", false, false, false, false), ProtoMember(6)]
		public int nextBonusId;

		/// <summary>
		/// The member name currendBonusId is used as it stands, and its key is cb.
		/// </summary>
		[DataModelProperty(7, "cb", false, false, false, false), ProtoMember(7)]
		public int currendBonusId;

		[DataModelProperty(8, "score", true, false, false, false), ProtoMember(8)]
		public int? myHeroScore;

		[DataModelProperty(9, "reward", true, false, false, false), ProtoMember(9)]
		public int? myMechRewardCoinsReward;

		[DataModelProperty(10, "gscore", true, false, false, false), ProtoMember(10)]
		public int? myGroupScore;

		/// <summary>
		/// The hero, class and group tops all share the MapTopDataProtocolModel row type and differ
		/// only by key: top, ctop and gtop.
		/// </summary>
		[DataModelProperty(11, "top", true, false, false, false), ProtoMember(11)]
		public List<MapTopDataProtocolModel> topHeroes;

		[DataModelProperty(12, "ctop", true, false, false, false), ProtoMember(12)]
		public List<MapTopDataProtocolModel> topClasses;

		[DataModelProperty(13, "gtop", true, false, false, false), ProtoMember(13)]
		public List<MapTopDataProtocolModel> topGroups;

		[DataModelProperty(14, "mapb", true, false, false, false), ProtoMember(14)]
		public List<RegionRewardProtocolModel> regionBonuses;

		public override string ToString()
		{
			// The four lists print as their type names, not their rows, and null nullables print
			// as empty text.
			return "RegionMapDataProtocolModel{regionId=" + regionId + ", ownerClassId=" + ownerClassId + ", ownerGroupId=" + ownerGroupId + ", groupName=" + groupName + ", nextStateChangeTime=" + nextStateChangeTime + ", nextBonusId=" + nextBonusId + ", currendBonusId=" + currendBonusId + ", myHeroScore=" + myHeroScore + ", myMechRewardCoinsReward=" + myMechRewardCoinsReward + ", myGroupScore=" + myGroupScore + ", topHeroes=" + topHeroes + ", topClasses=" + topClasses + ", topGroups=" + topGroups + ", regionBonuses=" + regionBonuses + "}";
		}
	}
}
