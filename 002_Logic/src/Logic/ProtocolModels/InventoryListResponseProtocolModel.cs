/*
 * Response that holds a hero id, a list of items and two slot prices under protobuf tags 1 to 4.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InventoryListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "hid", false, false, false, false), ProtoMember(1)]
		public int heroId;

		/// <summary>
		/// The third attribute argument is true only on fields that can hold null, such as this
		/// list. If the list is null, ToString prints nothing for it. If it is not null, ToString
		/// prints the list's type name instead of its elements.
		/// </summary>
		[DataModelProperty(2, "items", true, false, false, false), ProtoMember(2)]
		public List<ItemProtocolModel> items;

		[DataModelProperty(3, "slotp", false, false, false, false), ProtoMember(3)]
		public int backpackSlotPrice;

		[DataModelProperty(4, "btsp", false, false, false, false), ProtoMember(4)]
		public int battleSlotPrice;

		public override string ToString()
		{
			return "InventoryListResponseProtocolModel{heroId=" + heroId + ", items=" + items + ", backpackSlotPrice=" + backpackSlotPrice + ", battleSlotPrice=" + battleSlotPrice + "}";
		}
	}
}
