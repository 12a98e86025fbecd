/*
 * Request that describes moving one item from a source slot and inventory to a target slot and
 * inventory, with an optional bag id on each side.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryMoveExItemRequestProtocolModel : AbstractData
	{
		/// <summary>
		/// Slot and inventory numbers are sbyte, so each one must fit in -128..127.
		/// </summary>
		[DataModelProperty(1, "sf", false, false, false, false), ProtoMember(1)]
		public sbyte slotFrom;

		[DataModelProperty(2, "if", false, false, false, false), ProtoMember(2)]
		public sbyte inventoryFrom;

		[DataModelProperty(3, "st", false, false, false, false), ProtoMember(3)]
		public sbyte slotTo;

		[DataModelProperty(4, "it", false, false, false, false), ProtoMember(4)]
		public sbyte inventoryTo;

		/// <summary>
		/// Both bag ids are nullable. Either side can be left null, and protobuf writes nothing for
		/// a null field.
		/// </summary>
		[DataModelProperty(5, "bf", true, false, false, false), ProtoMember(5)]
		public int? bagIdFrom;

		[DataModelProperty(6, "bt", true, false, false, false), ProtoMember(6)]
		public int? bagIdTo;

		public override string ToString()
		{
			return "InventoryMoveExItemRequestProtocolModel{slotFrom=" + slotFrom + ", inventoryFrom=" + inventoryFrom + ", slotTo=" + slotTo + ", inventoryTo=" + inventoryTo + ", bagIdFrom=" + bagIdFrom + ", bagIdTo=" + bagIdTo + "}";
		}
	}
}
