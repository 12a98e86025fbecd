/*
 * Response record reporting money, restoreMoneyTime and currentTimeMillis under keys money, rmt
 * and tm. currentTimeMillis is a long, while the other two are ints, whose range ends at
 * 2,147,483,647.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroMoneyResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "money", false, false, false, false), global::ProtoBuf.ProtoMember(1)]
		public int money;

		[DataModelProperty(2, "rmt", false, false, false, false), global::ProtoBuf.ProtoMember(2)]
		public int restoreMoneyTime;

		[global::ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "tm", false, false, false, false)]
		public long currentTimeMillis;

		public UpdateHeroMoneyResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroMoneyResponseProtocolModel{money=" + this.money + ", restoreMoneyTime=" + this.restoreMoneyTime + ", currentTimeMillis=" + this.currentTimeMillis + '}';
		}
	}
}
