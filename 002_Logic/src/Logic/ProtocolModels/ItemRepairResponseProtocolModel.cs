/*
 * Repair result that holds the item id and an optional PartialHeroChangesProtocolModel.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ItemRepairResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		/// <summary>
		/// changes can be null. In that case ToString prints nothing after "changes=".
		/// </summary>
		[DataModelProperty(2, "changes", true, false, false, false), ProtoMember(2)]
		public PartialHeroChangesProtocolModel changes;

		public override string ToString()
		{
			return "ItemRepairResponseProtocolModel{itemId=" + itemId + ", changes=" + changes + "}";
		}
	}
}
