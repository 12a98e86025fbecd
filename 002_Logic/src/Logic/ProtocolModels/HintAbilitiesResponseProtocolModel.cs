/*
 * Protobuf response pairing an int heroId with a list of AbilityProtocolModel hints; in ToString
 * the list prints as its type name.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintAbilitiesResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "hid", false, false, false, false), ProtoMember(1)]
		public int heroId;

		[DataModelProperty(2, "hints", true, false, false, false), ProtoMember(2)]
		public List<AbilityProtocolModel> hints;

		public override string ToString()
		{
			return "HintAbilitiesResponseProtocolModel{heroId=" + heroId + ", hints=" + hints + "}";
		}
	}
}
