/*
 * Protobuf response pairing an int heroId with a list of HintDataItemProtocolModel hints, the item
 * counterpart of the abilities hints response.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintItemsResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "hid", false, false, false, false), ProtoMember(1)]
		public int heroId;

		[DataModelProperty(2, "hints", true, false, false, false), ProtoMember(2)]
		public List<HintDataItemProtocolModel> hints;

		public override string ToString()
		{
			return "HintItemsResponseProtocolModel{heroId=" + heroId + ", hints=" + hints + "}";
		}
	}
}
