/*
 * Request that names one item by id and gives a target slot.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryRepackItemRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		/// <summary>
		/// Because slot is an sbyte, the target slot must fit in -128..127.
		/// </summary>
		[DataModelProperty(2, "slot", false, false, false, false), ProtoMember(2)]
		public sbyte slot;

		public override string ToString()
		{
			return "InventoryRepackItemRequestProtocolModel{itemId=" + itemId + ", slot=" + slot + "}";
		}
	}
}
