/*
 * Protobuf request carrying a single int id as member 1, which is zero if never set.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintItemUpRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		public override string ToString()
		{
			return "HintItemUpRequestProtocolModel{id=" + id + "}";
		}
	}
}
