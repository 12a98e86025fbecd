/*
 * Protobuf wrapper for a list of HeroCollectionProtocolModel under the key "list"; ToString shows
 * the list's type name, not its items.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroCollectionsListProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public List<HeroCollectionProtocolModel> collections;

		public override string ToString()
		{
			return "HeroCollectionsListProtocolModel{collections=" + collections + "}";
		}
	}
}
