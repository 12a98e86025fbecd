using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Where the moved item stands now: the slot and inventory the request asked for (the inventory
	/// itself comes as a hero change).
	/// </summary>
	[DataModel, ProtoContract]
	public sealed class InventoryMoveExItemResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "st", false, false, false, false), ProtoMember(1)]
		public sbyte slotTo;

		[DataModelProperty(2, "it", false, false, false, false), ProtoMember(2)]
		public sbyte inventoryTo;
	}
}
