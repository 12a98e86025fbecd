/*
 * Holds a concert result delivered as a mail event. It carries the concert ids, the placing, five
 * integer gains, and optionally a reward list, a share token, a share reward and a promo prize.
 * Each field maps to its protobuf-net member number, 11 through 21, and ToString flattens them all
 * before appending the base class text.
 */
namespace Logic.ProtocolModels
{
	using System.Collections.Generic;
	using proto.protobuf.util;
	using ProtoBuf;

	[ProtoContract, DataModel(0xe)]
	public sealed class HeroMailEventDataConcertProtocolModel : HeroMailEventDataProtocolModel
	{
		[ProtoMember(11), DataModelProperty(11, "id", false, false, false, false)]
		public int concertId;
		[DataModelProperty(12, "pid", false, false, false, false), ProtoMember(12)]
		public int concertPrototypeId;
		[DataModelProperty(13, "pl", false, false, false, false), ProtoMember(13)]
		public int place;
		[ProtoMember(14), DataModelProperty(14, "money", false, false, false, false)]
		public int money;
		[ProtoMember(15), DataModelProperty(15, "stars", false, false, false, false)]
		public int stars;
		[ProtoMember(0x10), DataModelProperty(0x10, "fame", false, false, false, false)]
		public int fame;
		[ProtoMember(0x11), DataModelProperty(0x11, "exp", false, false, false, false)]
		public int exp;
		/// <summary>
		/// May be null when not sent, and ToString then prints rewards= with nothing after it; when
		/// set, it prints the List type name rather than the individual rewards.
		/// </summary>
		[DataModelProperty(0x12, "rewards", true, false, false, false), ProtoMember(0x12)]
		public List<MailConcertDataRewardProtocolModel> rewards;
		[DataModelProperty(0x13, "token", true, false, false, false), ProtoMember(0x13)]
		public string shareProducerToken;
		/// <summary>
		/// Marked optional like its neighbours, so readers must handle a null shareReward; its own
		/// ToString supplies the text shown after shareReward=.
		/// </summary>
		[DataModelProperty(20, "shareReward", true, true, false, false), ProtoMember(20)]
		public SharedMessageRewardProtocolModel shareReward;
		[ProtoMember(0x15), DataModelProperty(0x15, "prwd", true, false, false, false)]
		public ScriptPrizeProtocolModel promoReward;

		public HeroMailEventDataConcertProtocolModel()
		{
		}

		public override string ToString()
		{
			return "HeroMailEventDataConcertProtocolModel{concertId=" + this.concertId + ", concertPrototypeId=" + this.concertPrototypeId + ", place=" + this.place + ", money=" + this.money + ", stars=" + this.stars + ", fame=" + this.fame + ", exp=" + this.exp + ", rewards=" + this.rewards + ", shareProducerToken='" + this.shareProducerToken + '\'' + ", shareReward=" + this.shareReward + ", promoReward=" + this.promoReward + "} " + base.ToString();
		}
	}
}
