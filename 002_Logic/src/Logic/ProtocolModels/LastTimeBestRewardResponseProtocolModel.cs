/*
 * Reward summary with a last-time value and money and star rewards, all stored as non-nullable
 * ints.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class LastTimeBestRewardResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// lastTime is an int, unlike the long time fields elsewhere, so it cannot exceed
		/// 2,147,483,647.
		/// </summary>
		[DataModelProperty(1, "lt", false, false, false, false), ProtoMember(1)]
		public int lastTime;

		[DataModelProperty(2, "money", false, false, false, false), ProtoMember(2)]
		public int rewardMoney;

		[DataModelProperty(3, "stars", false, false, false, false), ProtoMember(3)]
		public int rewardStars;

		public override string ToString()
		{
			return "LastTimeBestRewardResponseProtocolModel{lastTime=" + lastTime + ", rewardMoney=" + rewardMoney + ", rewardStars=" + rewardStars + "}";
		}
	}
}
