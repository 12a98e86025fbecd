/*
 * Wraps a list of condition entries under tag 1; SpecialOfferDescProtocolModel holds a list of
 * these in showCondition.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferClientConditionProtocolModel : AbstractData
	{
		[DataModelProperty(1, "l", false, false, false, false)]
		[ProtoMember(1)]
		public List<SpecialOfferClientConditionEntryProtocolModel> list;

		public SpecialOfferClientConditionProtocolModel()
		{
		}

		public override string ToString()
		{
			// Shows the list's type name, not its entries, because List<T> does not override
			// ToString.
			return string.Concat("SpecialOfferClientConditionProtocolModel{list=", this.list, '}');
		}
	}
}
