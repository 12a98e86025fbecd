/*
 * Request listing known special offers as SpecialOfferCheckEntryProtocolModel items under tag 1.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferCheckRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "l", true, false, false, false)]
		[ProtoMember(1)]
		public List<SpecialOfferCheckEntryProtocolModel> knownSpecialOffers;

		public SpecialOfferCheckRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			// List<T> keeps the default ToString, so this shows the list's type name rather than
			// the entries; a null list shows nothing after the equals sign.
			return string.Concat("SpecialOfferCheckRequestProtocolModel{knownSpecialOffers=", this.knownSpecialOffers, '}');
		}
	}
}
