/*
 * The reward for sharing a message: optional money, stars and last share time, each null when the
 * message leaves it out.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class SharedMessageRewardProtocolModel : AbstractData
	{
		[DataModelProperty(1, "money", true, false, false, false), ProtoMember(1)]
		public int? money;

		[DataModelProperty(2, "stars", true, false, false, false), ProtoMember(2)]
		public int? stars;

		[DataModelProperty(3, "lst", true, false, false, false), ProtoMember(3)]
		public int? lastShareTime;

		public override string ToString()
		{
			return "SharedMessageRewardProtocolModel{money=" + money + ", stars=" + stars + ", lastShareTime=" + lastShareTime + "}";
		}
	}
}
