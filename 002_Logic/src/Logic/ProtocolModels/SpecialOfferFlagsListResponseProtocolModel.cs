/*
 * Response carrying per-offer flags as a list of SpecialOfferFlagsResponseProtocolModel items
 * under tag 1.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferFlagsListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "l", false, false, false, false)]
		[ProtoMember(1)]
		public List<SpecialOfferFlagsResponseProtocolModel> listFlags;

		public SpecialOfferFlagsListResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// Prints only the list's type name, since List<T> does not list its items in ToString.
			return string.Concat("SpecialOfferFlagsListResponseProtocolModel{listFlags=", this.listFlags, '}');
		}
	}
}
