/*
 * Response holding a single non-nullable int, totalCond, under protobuf tag 1 and key "totalCond".
 * If the field is absent it stays at the int default of 0, not null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleConditionsBuyTotalResponseProtocolModel : AbstractData
	{
		public BattleConditionsBuyTotalResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleConditionsBuyTotalResponseProtocolModel{totalCond=" + totalCond + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "totalCond", false, false, false, false)]
		public int totalCond;
	}
}
