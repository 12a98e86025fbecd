/*
 * Protobuf response wrapping one HintDataProtocolModel as member 1, stored in hintData under the
 * key "data".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintItemResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "data", true, false, false, false), ProtoMember(1)]
		public HintDataProtocolModel hintData;

		public override string ToString()
		{
			return "HintItemResponseProtocolModel{hintData=" + hintData + "}";
		}
	}
}
