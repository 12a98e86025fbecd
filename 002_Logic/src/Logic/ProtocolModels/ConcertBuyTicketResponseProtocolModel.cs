/*
 * Ticket purchase response carrying only a price. Its one field uses protobuf tag 2, and no tag 1
 * is declared in this class.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertBuyTicketResponseProtocolModel : AbstractData
	{
		public ConcertBuyTicketResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertBuyTicketResponseProtocolModel{price=" + price + '}';
		}

		[DataModelProperty(2, "price", false, false, false, false)]
		[ProtoMember(2)]
		public int price;
	}
}
