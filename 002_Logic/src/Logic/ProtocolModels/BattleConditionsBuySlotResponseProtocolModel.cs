/*
 * Response with two plain ints, slots and slotCost, under protobuf tags 1 and 2. The DataModel
 * keys match the field names, and an unset value stays 0 because neither field is nullable.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleConditionsBuySlotResponseProtocolModel : AbstractData
	{
		public BattleConditionsBuySlotResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleConditionsBuySlotResponseProtocolModel{slots=" + slots + ", slotCost=" + slotCost + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "slots", false, false, false, false)]
		public int slots;

		[DataModelProperty(2, "slotCost", false, false, false, false)]
		[ProtoMember(2)]
		public int slotCost;
	}
}
