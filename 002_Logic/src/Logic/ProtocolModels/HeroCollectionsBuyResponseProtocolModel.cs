/*
 * Protobuf response carrying one CollectionItemProtocolModel as member 1 under the key "element",
 * the same layout as the game-turn response.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsBuyResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "element", true, false, false, false), ProtoMember(1)]
		public CollectionItemProtocolModel element;

		public override string ToString()
		{
			return "HeroCollectionsBuyResponseProtocolModel{element=" + element + "}";
		}
	}
}
