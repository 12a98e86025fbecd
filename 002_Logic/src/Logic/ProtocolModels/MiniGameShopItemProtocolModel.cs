/*
 * Describes one mini-game shop entry: its id, the item prototype it grants, and its price in
 * coins. All three are plain ints that read as 0 when their tag is missing.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class MiniGameShopItemProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "protoId", false, false, false, false)]
		public int itemPrototypeId;
		
		/// <summary>
		/// The serialized key is "cost" although the field is coins.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "cost", false, false, false, false)]
		public int coins;
		
		public override string ToString()
		{
			return "MiniGameShopItemProtocolModel{" +
				"id=" + id +
				", itemPrototypeId=" + itemPrototypeId +
				", coins=" + coins +
				"}";
		}
	}
}
