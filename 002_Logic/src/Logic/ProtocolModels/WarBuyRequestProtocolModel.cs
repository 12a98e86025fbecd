/*
 * Request record naming one item by int itemId, sent under key item and protobuf number 1.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[ProtoContract, DataModel]
	public sealed class WarBuyRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "item", false, false, false, false), ProtoMember(1)]
		public int itemId;

		public WarBuyRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarBuyRequestProtocolModel{itemId=" + this.itemId + '}';
		}
	}
}
