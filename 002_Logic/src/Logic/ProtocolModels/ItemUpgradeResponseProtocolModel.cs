/*
 * Response to an item upgrade. The hero changes, the result flag and the item id are non-nullable
 * fields. The updated item, the breakage flag, the progress values, a progress multiplier, a
 * guarantee flag and a hint map are optional. protobuf-net writes them as members 1 to 10.
 */
namespace Logic.ProtocolModels
{
	using System;
	using System.Collections.Generic;
	using proto.protobuf.util;
	using ProtoBuf;

	[ProtoContract, DataModel]
	public sealed class ItemUpgradeResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "heroChanges", false, false, false, false), ProtoMember(1)]
		public PartialHeroChangesProtocolModel changes;
		/// <summary>
		/// Keyed by string with ObjectValue entries; ToString prints the Dictionary type name, not
		/// its contents, and prints nothing when the map is null.
		/// </summary>
		[ProtoMember(2), DataModelProperty(2, "hint", true, false, false, false)]
		public Dictionary<string, ObjectValue> hints;
		/// <summary>
		/// A plain bool, so a result that was never set reads as false and cannot be told apart
		/// from a reported false.
		/// </summary>
		[DataModelProperty(3, "rs", false, false, false, false), ProtoMember(3)]
		public bool result;
		[DataModelProperty(4, "iid", false, false, false, false), ProtoMember(4)]
		public int itemId;
		[DataModelProperty(5, "itm", true, false, false, false), ProtoMember(5)]
		public ItemProtocolModel item;
		[DataModelProperty(6, "broken", true, false, false, false), ProtoMember(6)]
		public Nullable<bool> broken;
		[DataModelProperty(7, "upr", true, false, false, false), ProtoMember(7)]
		public Nullable<int> upgradeProgress;
		[ProtoMember(8), DataModelProperty(8, "uprd", true, false, false, false)]
		public Nullable<int> progressDelta;
		[DataModelProperty(9, "upml", true, false, false, false), ProtoMember(9)]
		public Nullable<int> progresMultiplier;
		[DataModelProperty(10, "gr", true, false, false, false), ProtoMember(10)]
		public Nullable<bool> guarantee;

		public ItemUpgradeResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// Nullable progress fields with no value print empty, so a response holding only the
			// result and item id shows upgradeProgress=, progressDelta=, progresMultiplier= with
			// blanks.
			return "ItemUpgradeResponseProtocolModel{changes=" + this.changes + ", hints=" + this.hints + ", result=" + this.result + ", itemId=" + this.itemId + ", item=" + this.item + ", broken=" + this.broken + ", upgradeProgress=" + this.upgradeProgress + ", progressDelta=" + this.progressDelta + ", progresMultiplier=" + this.progresMultiplier + ", guarantee=" + this.guarantee + '}';
		}
	}
}
