/*
 * Request naming one special offer by id under tag 1.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferFlagsRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "i", false, false, false, false)]
		[ProtoMember(1)]
		public int specialOfferId;

		public SpecialOfferFlagsRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			// An id of 12 yields SpecialOfferFlagsRequestProtocolModel{specialOfferId=12}.
			return string.Concat("SpecialOfferFlagsRequestProtocolModel{specialOfferId=", this.specialOfferId, '}');
		}
	}
}
