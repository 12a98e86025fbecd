/*
 * Holds one tote reward as four integers: a tote id, a battle start time, a stake win and a
 * currency, under the one-letter keys i, t, r and c.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ToteRewardInfoProtocolModel : AbstractData
	{
		[DataModelProperty(1, "i", false, false, false, false)]
		[ProtoMember(1)]
		public int toteId;

		[ProtoMember(2)]
		[DataModelProperty(2, "t", false, false, false, false)]
		public int strtBattleTime;

		[DataModelProperty(3, "r", false, false, false, false)]
		[ProtoMember(3)]
		public int stakeWin;

		[ProtoMember(4)]
		[DataModelProperty(4, "c", false, false, false, false)]
		public int currency;

		public ToteRewardInfoProtocolModel()
		{
		}

		/// <summary>
		/// Every value is a plain int, so unset members print as 0, as in
		/// ToteRewardInfoProtocolModel{toteId=0, strtBattleTime=0, stakeWin=0, currency=0}.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"ToteRewardInfoProtocolModel{toteId=",
				this.toteId,
				", strtBattleTime=",
				this.strtBattleTime,
				", stakeWin=",
				this.stakeWin,
				", currency=",
				this.currency,
				'}'
			});
		}
	}
}
