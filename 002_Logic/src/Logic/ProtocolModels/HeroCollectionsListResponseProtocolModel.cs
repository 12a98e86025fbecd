/*
 * Protobuf response nesting one HeroCollectionsListProtocolModel as member 1, so the collections
 * sit one level deeper.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public HeroCollectionsListProtocolModel list;

		public override string ToString()
		{
			return "HeroCollectionsListResponseProtocolModel{list=" + list + "}";
		}
	}
}
