/*
 * Holds concert result data carried in mail: type, concert id and name, place, money, stars, fame,
 * experience, a list of nomination rewards, and optional share token and share reward. The last
 * three fields have the first flag set and may be null after reading.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class MailConcertDataProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "t", false, false, false, false)]
		public int type;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "id", false, false, false, false)]
		public int concertId;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "n", false, false, false, false)]
		public string concertName;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "pl", false, false, false, false)]
		public int place;
		
		[ProtoMember(5)]
		[DataModelProperty(5, "money", false, false, false, false)]
		public int money;
		
		[ProtoMember(6)]
		[DataModelProperty(6, "stars", false, false, false, false)]
		public int stars;
		
		[ProtoMember(7)]
		[DataModelProperty(7, "fame", false, false, false, false)]
		public int fame;
		
		[ProtoMember(8)]
		[DataModelProperty(8, "exp", false, false, false, false)]
		public int exp;
		
		/// <summary>
		/// Each entry pairs a nomination id with a prize (see MailConcertDataRewardProtocolModel).
		/// A null list and an empty list are not the same, so callers should check for null before
		/// iterating.
		/// </summary>
		[ProtoMember(9)]
		[DataModelProperty(9, "rewards", true, false, false, false)]
		public List<MailConcertDataRewardProtocolModel> rewards;
		
		[ProtoMember(10)]
		[DataModelProperty(10, "token", true, false, false, false)]
		public string shareProducerToken;
		
		[ProtoMember(11)]
		[DataModelProperty(11, "shareReward", true, true, false, false)]
		public SharedMessageRewardProtocolModel shareReward;
		
		/// <summary>
		/// concertName and shareProducerToken are wrapped in single quotes, so a null token prints
		/// as ''.
		/// </summary>
		public override string ToString()
		{
			return "MailConcertDataProtocolModel{" +
				"type=" + type +
				", concertId=" + concertId +
				", concertName=\'" + concertName + "\'" +
				", place=" + place +
				", money=" + money +
				", stars=" + stars +
				", fame=" + fame +
				", exp=" + exp +
				", rewards=" + rewards +
				", shareProducerToken=\'" + shareProducerToken + "\'" +
				", shareReward=" + shareReward +
				"}";
		}
	}
}
