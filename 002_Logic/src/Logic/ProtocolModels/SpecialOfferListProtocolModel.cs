/*
 * Holds a list of SpecialOfferDescProtocolModel descriptions;
 * SpecialOfferCheckResponseProtocolModel embeds one of these as newList.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferListProtocolModel : AbstractData
	{
		[DataModelProperty(1, "l", true, false, false, false)]
		[ProtoMember(1)]
		public List<SpecialOfferDescProtocolModel> list;

		public SpecialOfferListProtocolModel()
		{
		}

		public override string ToString()
		{
			// Prints the list's type name, not the descriptions inside it.
			return string.Concat("SpecialOfferListProtocolModel{list=", this.list, '}');
		}
	}
}
