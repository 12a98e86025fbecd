/*
 * Request that carries one item id under tag 1. The id is not nullable and reads as 0 when
 * missing.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ItemGetUpgradeInfoRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		public override string ToString()
		{
			return "ItemGetUpgradeInfoRequestProtocolModel{itemId=" + itemId + "}";
		}
	}
}
