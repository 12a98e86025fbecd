/*
 * Response record pairing groupBalance with cooldownTime under keys grReals and tm. Its
 * groupBalance matches WarCooldownPayResponseProtocolModel in both key and number, so both
 * responses carry the group balance in the same slot.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class WarCooldownResetResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1), DataModelProperty(1, "grReals", false, false, false, false)]
		public int groupBalance;

		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "tm", false, false, false, false)]
		public int cooldownTime;

		public WarCooldownResetResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarCooldownResetResponseProtocolModel{groupBalance=" + this.groupBalance + ", cooldownTime=" + this.cooldownTime + '}';
		}
	}
}
