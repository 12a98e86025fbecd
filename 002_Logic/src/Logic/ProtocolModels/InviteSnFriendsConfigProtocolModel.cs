/*
 * Invite configuration with four integer limits and rewards, plus a list of allowed social network
 * names.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InviteSnFriendsConfigProtocolModel : AbstractData
	{
		/// <summary>
		/// The four int fields are not nullable, so any of them that is missing after
		/// deserialization holds 0.
		/// </summary>
		[DataModelProperty(1, "tl", false, false, false, false), ProtoMember(1)]
		public int timeLife;

		[DataModelProperty(2, "mc", false, false, false, false), ProtoMember(2)]
		public int maxCountPerDay;

		[DataModelProperty(3, "m", false, false, false, false), ProtoMember(3)]
		public int rewardMoney;

		[DataModelProperty(4, "s", false, false, false, false), ProtoMember(4)]
		public int rewardStars;

		/// <summary>
		/// This is the only reference-typed field in the class, so it is the only one whose third
		/// attribute argument is true.
		/// </summary>
		[DataModelProperty(5, "asn", true, false, false, false), ProtoMember(5)]
		public List<string> allowedSocialNetworks;

		public override string ToString()
		{
			return "InviteSnFriendsConfigProtocolModel{timeLife=" + timeLife + ", maxCountPerDay=" + maxCountPerDay + ", rewardMoney=" + rewardMoney + ", rewardStars=" + rewardStars + ", allowedSocialNetworks=" + allowedSocialNetworks + "}";
		}
	}
}
