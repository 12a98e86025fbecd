/*
 * A graveyard shop request that holds a single int type in field 1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ShopGraveyardRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "type", false, false, false, false), ProtoMember(1)]
		public int type;

		public override string ToString()
		{
			return "ShopGraveyardRequestProtocolModel{type=" + type + "}";
		}
	}
}
