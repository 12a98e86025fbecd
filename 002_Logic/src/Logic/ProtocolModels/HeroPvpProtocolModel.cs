/*
 * Protobuf contract with two long fields, finishTime and spawnBonusEndTime, and one int,
 * spawnProgressDelta; the field numbers 1 to 3 follow declaration order, not type.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HeroPvpProtocolModel : AbstractData
	{
		[DataModelProperty(1, "ftm", false, false, false, false), ProtoMember(1)]
		public long finishTime;

		[DataModelProperty(2, "prgdlt", false, false, false, false), ProtoMember(2)]
		public int spawnProgressDelta;

		[DataModelProperty(3, "spwbnsetm", false, false, false, false), ProtoMember(3)]
		public long spawnBonusEndTime;

		public override string ToString()
		{
			return "HeroPvpProtocolModel{finishTime=" + finishTime + ", spawnProgressDelta=" + spawnProgressDelta + ", spawnBonusEndTime=" + spawnBonusEndTime + "}";
		}
	}
}
