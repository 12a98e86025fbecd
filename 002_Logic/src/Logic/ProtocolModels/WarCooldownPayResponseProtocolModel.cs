/*
 * Response record with two int balances: groupBalance under key grReals and memberBalance under
 * memReals. WarCooldownResetResponseProtocolModel also uses key grReals at protobuf number 1 for
 * its own groupBalance.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class WarCooldownPayResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "grReals", false, false, false, false), ProtoMember(1)]
		public int groupBalance;

		[ProtoMember(2), DataModelProperty(2, "memReals", false, false, false, false)]
		public int memberBalance;

		public WarCooldownPayResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarCooldownPayResponseProtocolModel{groupBalance=" + this.groupBalance + ", memberBalance=" + this.memberBalance + '}';
		}
	}
}
