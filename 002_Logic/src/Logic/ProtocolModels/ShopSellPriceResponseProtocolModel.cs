/*
 * A sell price reply with a nullable money amount, which is null when the message has none.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopSellPriceResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "money", true, false, false, false), ProtoMember(1)]
		public int? money;

		public override string ToString()
		{
			return "ShopSellPriceResponseProtocolModel{money=" + money + "}";
		}
	}
}
