/*
 * Repair request that gives one item id and a stars flag.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ItemRepairRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int itemId;

		/// <summary>
		/// stars is a plain bool, so it is never null; a missing value reads as false.
		/// </summary>
		[DataModelProperty(2, "stars", false, false, false, false), ProtoMember(2)]
		public bool stars;

		public override string ToString()
		{
			return "ItemRepairRequestProtocolModel{itemId=" + itemId + ", stars=" + stars + "}";
		}
	}
}
