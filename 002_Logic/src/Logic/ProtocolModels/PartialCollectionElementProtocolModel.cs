/*
 * Wraps one collection item as a partial response under protobuf-net tag 20. A null item prints as
 * nothing between the equals sign and the brace.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(2), ProtoContract, Serializable]
	public sealed class PartialCollectionElementProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "item", false, true, false, false), ProtoMember(20)]
		public CollectionItemProtocolModel item;

		public override string ToString()
		{
			return "PartialCollectionElementProtocolModel{item=" + item + "} " + base.ToString();
		}
	}
}
