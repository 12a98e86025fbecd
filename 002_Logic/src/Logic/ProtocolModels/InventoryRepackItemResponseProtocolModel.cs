/*
 * Response where every field is nullable, so any subset of item id, target slot, expiration time
 * and on-state can be present.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryRepackItemResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", true, false, false, false), ProtoMember(1)]
		public int? itemId;

		/// <summary>
		/// slotTo is an int? even though the request's slot is an sbyte, so every request value
		/// fits here.
		/// </summary>
		[DataModelProperty(2, "slot", true, false, false, false), ProtoMember(2)]
		public int? slotTo;

		[DataModelProperty(3, "etm", true, false, false, false), ProtoMember(3)]
		public long? expirationTime;

		[DataModelProperty(4, "on", true, false, false, false), ProtoMember(4)]
		public bool? isItemOn;

		public override string ToString()
		{
			return "InventoryRepackItemResponseProtocolModel{itemId=" + itemId + ", slotTo=" + slotTo + ", expirationTime=" + expirationTime + ", isItemOn=" + isItemOn + "}";
		}
	}
}
