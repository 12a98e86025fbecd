/*
 * A reply that holds one long end time in protobuf field 1, which ToString prints.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PvpBuySpawnBonusResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "spwbnsetm", false, false, false, false), ProtoMember(1)]
		public long endTime;

		public override string ToString()
		{
			return "PvpBuySpawnBonusResponseProtocolModel{endTime=" + endTime + "}";
		}
	}
}
