/*
 * Protobuf response carrying one HeroCollectionProtocolModel and one
 * HeroCollectionsListProtocolModel, as members 1 and 2 under the keys "collection" and "list";
 * either may be null, which ToString prints as empty text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsCollectResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "collection", true, false, false, false), ProtoMember(1)]
		public HeroCollectionProtocolModel collection;

		[DataModelProperty(2, "list", true, false, false, false), ProtoMember(2)]
		public HeroCollectionsListProtocolModel list;

		public override string ToString()
		{
			return "HeroCollectionsCollectResponseProtocolModel{collection=" + collection + ", list=" + list + "}";
		}
	}
}
