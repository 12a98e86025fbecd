/*
 * Compact summary of one war for serialization: id, start time, the ids and names of both groups,
 * and a result code. Unlike WarInfoResponseProtocolModel, it has no member lists, and result is a
 * plain int rather than int?, so it reads 0 when unset.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class WarShortInfoProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		[DataModelProperty(2, "tm", false, false, false, false), ProtoMember(2)]
		public int startTime;

		[DataModelProperty(3, "atid", false, false, false, false), ProtoMember(3)]
		public int attackerId;

		[ProtoMember(4), DataModelProperty(4, "dfid", false, false, false, false)]
		public int defenderId;

		[DataModelProperty(5, "atn", false, false, false, false), ProtoMember(5)]
		public string attackerName;

		[ProtoMember(6), DataModelProperty(6, "dfn", false, false, false, false)]
		public string defenderName;

		[ProtoMember(7), DataModelProperty(7, "rs", false, false, false, false)]
		public int result;

		public WarShortInfoProtocolModel()
		{
		}

		public override string ToString()
		{
			// attackerName and defenderName are wrapped in single quotes, so a null name prints as
			// attackerName=''.
			return "WarShortInfoProtocolModel{id=" + this.id + ", startTime=" + this.startTime + ", attackerId=" + this.attackerId + ", defenderId=" + this.defenderId + ", attackerName='" + this.attackerName + '\'' + ", defenderName='" + this.defenderName + '\'' + ", result=" + this.result + '}';
		}
	}
}
