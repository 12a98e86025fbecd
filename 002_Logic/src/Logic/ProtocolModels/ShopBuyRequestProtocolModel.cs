/*
 * Buys the item prototype named in field 1. The two nullable offer ids name a special offer and
 * its lot, and protobuf leaves them out of the message when they are null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopBuyRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemPrototypeId;

		[DataModelProperty(2, "soid", true, false, false, false), ProtoMember(2)]
		public int? specialOfferId;

		[DataModelProperty(3, "solid", true, false, false, false), ProtoMember(3)]
		public int? specialOfferLotId;

		public override string ToString()
		{
			return "ShopBuyRequestProtocolModel{itemPrototypeId=" + itemPrototypeId + ", specialOfferId=" + specialOfferId + ", specialOfferLotId=" + specialOfferLotId + "}";
		}
	}
}
