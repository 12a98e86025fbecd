/*
 * Carries a plain list of special-offer ids under tag 1.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferIdsProtocolModel : AbstractData
	{
		/// <summary>
		/// With protobuf-net, an empty list and a null list both write nothing for this field.
		/// </summary>
		[DataModelProperty(1, "l", false, false, false, false)]
		[ProtoMember(1)]
		public List<int> listIds;

		public SpecialOfferIdsProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("SpecialOfferIdsProtocolModel{listIds=", this.listIds, '}');
		}
	}
}
