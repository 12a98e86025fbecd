/*
 * One entry of a special-offer check, holding a single offer id under tag 1;
 * SpecialOfferCheckRequestProtocolModel keeps a list of these.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferCheckEntryProtocolModel : AbstractData
	{
		[DataModelProperty(1, "i", false, false, false, false)]
		[ProtoMember(1)]
		public int id;

		public SpecialOfferCheckEntryProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("SpecialOfferCheckEntryProtocolModel{id=", this.id, '}');
		}
	}
}
