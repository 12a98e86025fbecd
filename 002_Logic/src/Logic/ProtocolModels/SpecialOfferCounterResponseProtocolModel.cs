/*
 * Pairs an offer id with its counter value under tags 1 and 2; lists of these make up
 * SpecialOfferCounterListResponseProtocolModel.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferCounterResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "i", false, false, false, false)]
		[ProtoMember(1)]
		public int specialOfferId;

		[DataModelProperty(2, "v", false, false, false, false)]
		[ProtoMember(2)]
		public int counterValue;

		public SpecialOfferCounterResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// Example: id 7 and value 3 render as
			// SpecialOfferCounterResponseProtocolModel{specialOfferId=7, counterValue=3}.
			return string.Concat(new object[] { "SpecialOfferCounterResponseProtocolModel{specialOfferId=", this.specialOfferId, ", counterValue=", this.counterValue, '}' });
		}
	}
}
