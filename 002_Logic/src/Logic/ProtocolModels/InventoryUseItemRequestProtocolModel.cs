/*
 * Request that names one item by id. itemId is not nullable, so a missing value reads as 0.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryUseItemRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		public override string ToString()
		{
			return "InventoryUseItemRequestProtocolModel{itemId=" + itemId + "}";
		}
	}
}
