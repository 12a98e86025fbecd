/*
 * Adds an optional collection item and an optional list of FactoryResourceProtocolModel entries to
 * the partial response base, under tags 20 and 21. ToString prints them, then the base text.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel(4)]
	[ProtoBuf.ProtoContract]
	public sealed class PartialScriptPrizeProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "element", true, false, false, false)]
		[ProtoBuf.ProtoMember(20)]
		public CollectionItemProtocolModel collectionItem;

		[DataModelProperty(21, "res", true, false, false, false)]
		[ProtoBuf.ProtoMember(21)]
		public List<FactoryResourceProtocolModel> resources;

		public override string ToString()
		{
			return "PartialScriptPrizeProtocolModel{collectionItem=" + collectionItem + ", resources=" + resources + "} " + base.ToString();
		}
	}
}
