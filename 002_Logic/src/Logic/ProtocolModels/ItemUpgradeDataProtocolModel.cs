/*
 * One upgrade entry: an optional index, an ItemUpgradeProtocolModel, and a dictionary of
 * ObjectValue hints keyed by string.
 */
using System.Collections.Generic;
using ProtoBuf;
using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ItemUpgradeDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "idx", true, false, false, false), ProtoMember(1)]
		public int? itemIndex;

		[DataModelProperty(2, "item", true, false, false, false), ProtoMember(2)]
		public ItemUpgradeProtocolModel item;

		/// <summary>
		/// The dictionary's values are untyped ObjectValue entries. ToString prints only the
		/// dictionary's type name, not its key-value pairs.
		/// </summary>
		[DataModelProperty(3, "hint", true, false, false, false), ProtoMember(3)]
		public Dictionary<string, ObjectValue> hints;

		public override string ToString()
		{
			return "ItemUpgradeDataProtocolModel{itemIndex=" + itemIndex + ", item=" + item + ", hints=" + hints + "}";
		}
	}
}
