/*
 * Protobuf and DataModel message carrying one optional int id for a battle-conditions purchase;
 * ToString prints a null id as empty, e.g. "BattleConditionsBuyProtocolModel{id=}".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class BattleConditionsBuyProtocolModel : AbstractData
	{
		public BattleConditionsBuyProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleConditionsBuyProtocolModel{id=" + id + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "id", true, false, false, false)]
		public int? id;
	}
}
