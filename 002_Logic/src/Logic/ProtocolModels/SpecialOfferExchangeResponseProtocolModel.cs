/*
 * Exchange response holding a single success boolean under tag 1.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferExchangeResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "r", false, false, false, false)]
		[ProtoMember(1)]
		public bool ok;

		public SpecialOfferExchangeResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// A bool prints as True or False, so the output reads
			// SpecialOfferExchangeResponseProtocolModel{ok=True}.
			return string.Concat("SpecialOfferExchangeResponseProtocolModel{ok=", this.ok, '}');
		}
	}
}
