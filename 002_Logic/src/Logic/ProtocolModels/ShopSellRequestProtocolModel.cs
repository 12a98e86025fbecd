/*
 * Sells the item with the id given in protobuf field 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopSellRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		public override string ToString()
		{
			return "ShopSellRequestProtocolModel{itemId=" + itemId + "}";
		}
	}
}
