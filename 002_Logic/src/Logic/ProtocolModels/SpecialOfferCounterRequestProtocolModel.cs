/*
 * Request naming one special offer by its id under tag 1, with no other data.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferCounterRequestProtocolModel : AbstractData
	{
		/// <summary>
		/// An id of 0 is the int default, which protobuf-net leaves out of the stream.
		/// </summary>
		[DataModelProperty(1, "i", false, false, false, false)]
		[ProtoMember(1)]
		public int specialOfferId;

		public SpecialOfferCounterRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("SpecialOfferCounterRequestProtocolModel{specialOfferId=", this.specialOfferId, '}');
		}
	}
}
