/*
 * Battle start response reporting the defender, the regions, optional energy, score and influence
 * values, a prize, a cowardice outcome, a retry flag, and two battle data forms. The nullable
 * fields can hold null, which stays distinct from the zero or false named as their attribute
 * defaults, and ToString prints null as an empty value.
 */
using ProtoBuf;

using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleStartResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "hid")]
		public int defenderId;

		[ProtoMember(2), DataModelProperty(2, "rgn")]
		public int regionId;

		[ProtoMember(3), DataModelProperty(3, "cur")]
		public int currentRegionId;

		[ProtoMember(4), DataModelProperty(4, "energy", true, defaultValue:"0")]
		public int? energy;

		[ProtoMember(5), DataModelProperty(5, "hcr", true, defaultValue:"0")]
		public int? heroScore;

		[ProtoMember(6), DataModelProperty(6, "gcr", true, defaultValue:"0")]
		public int? influence;

		[ProtoMember(7), DataModelProperty(7, "prmPrz", true)]
		public ScriptPrizeProtocolModel prize;

		[ProtoMember(8), DataModelProperty(8, "cr", true)]
		public BattleStartCowardiceProtocolModel cowardResult;

		[ProtoMember(9), DataModelProperty(9, "cvrd", true, defaultValue:"false")]
		public bool? cowardice;

		[ProtoMember(10), DataModelProperty(10, "rt", true, defaultValue:"false")]
		public bool? reTry;

		[ProtoMember(11), DataModelProperty(11, "n", true)]
		public string defenderName;

		/// <summary>
		/// Two battle data forms travel in one response, battleData under tag 12 and
		/// managedBattleData under tag 15; either may be null.
		/// </summary>
		[ProtoMember(12), DataModelProperty(12, "battleData", true, isComplexProperty:true)]
		public BattleDataProtocolModel battleData;

		/// <summary>
		/// Tags jump from 12 to 14; protobuf matches fields by number, so a new field should take a
		/// number not already used in this class.
		/// </summary>
		[ProtoMember(14), DataModelProperty(14, "condition", true, defaultValue:"0")]
		public int? freeConditionId;

		[ProtoMember(15), DataModelProperty(15, "mbd", true)]
		public ManagedBattleDataProtocolModel managedBattleData;

		public BattleStartResponseProtocolModel()
		{
		}

		/// <summary>
		/// defenderName is wrapped in single quotes, so a null name prints as two adjacent quotes.
		/// </summary>
		public override string ToString()
		{
			return "BattleStartResponseProtocolModel{" +
				"defenderId=" + defenderId +
				", regionId=" + regionId +
				", currentRegionId=" + currentRegionId +
				", energy=" + energy +
				", heroScore=" + heroScore +
				", influence=" + influence +
				", prize=" + prize +
				", cowardResult=" + cowardResult +
				", cowardice=" + cowardice +
				", reTry=" + reTry +
				", defenderName='" + defenderName + '\'' +
				", battleData=" + battleData +
				", freeConditionId=" + freeConditionId +
				", managedBattleData=" + managedBattleData +
				'}';
		}
	}
}
