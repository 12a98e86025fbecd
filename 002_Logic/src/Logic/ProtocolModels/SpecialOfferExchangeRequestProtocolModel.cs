/*
 * Request to exchange one lot of a special offer, naming the offer by its id and the lot by
 * specialOfferLotId.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferExchangeRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "i", false, false, false, false)]
		[ProtoMember(1)]
		public int specialOfferId;

		/// <summary>
		/// Tag 3 follows tag 1 with nothing at 2; protobuf matches fields by tag, not by name or
		/// position, so both numbers must stay fixed.
		/// </summary>
		[DataModelProperty(3, "l", false, false, false, false)]
		[ProtoMember(3)]
		public int specialOfferLotId;

		public SpecialOfferExchangeRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[] { "SpecialOfferExchangeRequestProtocolModel{specialOfferId=", this.specialOfferId, ", specialOfferLotId=", this.specialOfferLotId, '}' });
		}
	}
}
