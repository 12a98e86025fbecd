using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Response describing a battle tactic and its limits: the tactic rows, the current and maximum
	/// slot and condition counts, and the slot and condition prices. Wire keys differ from field
	/// names, e.g. slotsCount travels as "slots" and totalConditions as "totalCond". ToString
	/// labels follow the field names, so its output does not match the keys.
	/// </summary>
	[ProtoContract]
	[DataModel]
	public sealed class BattleConditionsTacticResponseProtocolModel : AbstractData
	{
		public BattleConditionsTacticResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleConditionsTacticResponseProtocolModel{tactic=" + tactic + ", slotsCount=" + slotsCount + ", totalConditions=" + totalConditions + ", maxSlotsCount=" + maxSlotsCount + ", maxConditions=" + maxConditions + ", slotCost=" + slotCost + ", conditionCost=" + conditionCost + '}';
		}

		[DataModelProperty(1, "tactic", false, false, false, false)]
		[ProtoMember(1)]
		public List<BattlePriorityRowProtocolModel> tactic;

		[DataModelProperty(2, "slots", false, false, false, false)]
		[ProtoMember(2)]
		public int slotsCount;

		[ProtoMember(3)]
		[DataModelProperty(3, "totalCond", false, false, false, false)]
		public int totalConditions;

		/// <summary>
		/// The key string "maxStots" is the name this field uses on the DataModel side. It must
		/// stay exactly as written for the field to map.
		/// </summary>
		[ProtoMember(4)]
		[DataModelProperty(4, "maxStots", false, false, false, false)]
		public int maxSlotsCount;

		[DataModelProperty(5, "maxCond", false, false, false, false)]
		[ProtoMember(5)]
		public int maxConditions;

		[ProtoMember(6)]
		[DataModelProperty(6, "slotCost", false, false, false, false)]
		public int slotCost;

		[DataModelProperty(7, "condCost", false, false, false, false)]
		[ProtoMember(7)]
		public int conditionCost;
	}
}
