/*
 * Protobuf response carrying a single HeroCollectionProtocolModel as member 1 under the key
 * "collection".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsUnlockResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "collection", true, false, false, false), ProtoMember(1)]
		public HeroCollectionProtocolModel collection;

		public override string ToString()
		{
			return "HeroCollectionsUnlockResponseProtocolModel{collection=" + collection + "}";
		}
	}
}
