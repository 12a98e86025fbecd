/*
 * Protobuf response carrying one CollectionItemProtocolModel as member 1 under the key "element",
 * matching the layout of the buy response.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsGameTurnResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "element", true, false, false, false), ProtoMember(1)]
		public CollectionItemProtocolModel element;

		public override string ToString()
		{
			return "HeroCollectionsGameTurnResponseProtocolModel{element=" + element + "}";
		}
	}
}
