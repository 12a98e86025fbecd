/*
 * A graveyard shop reply that holds the one item it returns, which may be null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopGraveyardResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "item", true, false, false, false), ProtoMember(1)]
		public ItemProtocolModel item;

		public override string ToString()
		{
			return "ShopGraveyardResponseProtocolModel{item=" + item + "}";
		}
	}
}
