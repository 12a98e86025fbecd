/*
 * Protobuf response holding a list of RegionMapDataProtocolModel entries and the int
 * currentRegionId, as members 1 and 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class GetMapResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "regions", true, false, false, false), ProtoMember(1)]
		public List<RegionMapDataProtocolModel> regions;

		[DataModelProperty(2, "cur", false, false, false, false), ProtoMember(2)]
		public int currentRegionId;

		public override string ToString()
		{
			// regions prints as the List type name, not its entries.
			return "GetMapResponseProtocolModel{regions=" + regions + ", currentRegionId=" + currentRegionId + "}";
		}
	}
}
