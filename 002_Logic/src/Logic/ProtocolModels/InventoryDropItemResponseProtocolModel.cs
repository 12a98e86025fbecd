/*
 * Response that carries a single optional item id under tag 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryDropItemResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Because itemId is nullable, a null value prints as nothing, for example {itemId=}.
		/// </summary>
		[DataModelProperty(1, "id", true, false, false, false), ProtoMember(1)]
		public int? itemId;

		public override string ToString()
		{
			return "InventoryDropItemResponseProtocolModel{itemId=" + itemId + "}";
		}
	}
}
