/*
 * Pairs an offer id with one integer flags value under tags 1 and 2, as an item of
 * SpecialOfferFlagsListResponseProtocolModel.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferFlagsResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "i", false, false, false, false)]
		[ProtoMember(1)]
		public int specialOfferId;

		[DataModelProperty(2, "v", false, false, false, false)]
		[ProtoMember(2)]
		public int flagsValue;

		public SpecialOfferFlagsResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// Example: id 4 and flags 6 give
			// SpecialOfferFlagsResponseProtocolModel{specialOfferId=4, flagsValue=6}.
			return string.Concat(new object[] { "SpecialOfferFlagsResponseProtocolModel{specialOfferId=", this.specialOfferId, ", flagsValue=", this.flagsValue, '}' });
		}
	}
}
