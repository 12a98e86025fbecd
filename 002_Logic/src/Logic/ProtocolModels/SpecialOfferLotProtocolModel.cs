/*
 * One lot inside a special offer: a lot id and lot type, a discount size, and info tag, image,
 * handler and data strings. SpecialOfferDescProtocolModel holds a list of these.
 * SpecialOfferExchangeRequestProtocolModel refers to a lot through its lot id.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferLotProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int lotId;

		[DataModelProperty(2, "lt", false, false, false, false)]
		[ProtoMember(2)]
		public int lotType;

		[DataModelProperty(3, "ds", false, false, false, false)]
		[ProtoMember(3)]
		public int discountSize;

		/// <summary>
		/// Tags skip 4 between discountSize and infoTag; protobuf matches fields by tag, so the
		/// existing numbers must not be shifted to close the gap.
		/// </summary>
		[DataModelProperty(5, "it", true, false, false, false)]
		[ProtoMember(5)]
		public string infoTag;

		[DataModelProperty(6, "i", false, false, false, false)]
		[ProtoMember(6)]
		public string image;

		[DataModelProperty(7, "h", false, false, false, false)]
		[ProtoMember(7)]
		public string handler;

		[DataModelProperty(8, "d", true, false, false, false)]
		[ProtoMember(8)]
		public string data;

		public SpecialOfferLotProtocolModel()
		{
		}

		public override string ToString()
		{
			// String fields are quoted and ints are not, so a lot with only lotId 2 set prints
			// lotId=2, lotType=0, discountSize=0, infoTag='', and so on.
			return string.Concat(new object[] { "SpecialOfferLotProtocolModel{lotId=", this.lotId, ", lotType=", this.lotType, ", discountSize=", this.discountSize, ", infoTag='", this.infoTag, '\'', ", image='", this.image, '\'', ", handler='", this.handler, '\'', ", data='", this.data, '\'', '}' });
		}
	}
}
