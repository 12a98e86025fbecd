/*
 * Bundles a hero's own data sent at login: the nested hero message, a rate, an optional
 * description and times, income figures, a list of LoseAttackInfoProtocolModel attackers and a
 * shield expire time. Most fields are nullable, so only the ones given a value are written; rate
 * and lastReadGroupMessageTime are plain ints that read as 0 when missing.
 * HeroLoginDataResponseProtocolModel carries one of these as its hero field.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HeroDataOnLoginProtocolModel : AbstractData
	{
		/// <summary>
		/// Unlike the other fields, hero has the second DataModelProperty flag set.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "hero", false, true, false, false)]
		public HeroProtocolModel hero;

		[ProtoMember(2)]
		[DataModelProperty(2, "rate", false, false, false, false)]
		public int rate;

		[DataModelProperty(3, "desc", true, false, false, false)]
		[ProtoMember(3)]
		public string description;

		/// <summary>
		/// The int? times and incomes stay null when absent, which ToString shows as nothing after
		/// the equals sign, for example warWinTime=.
		/// </summary>
		[ProtoMember(4)]
		[DataModelProperty(4, "wwtm", true, false, false, false)]
		public int? warWinTime;

		[ProtoMember(5)]
		[DataModelProperty(5, "gmsgtm", false, false, false, false)]
		public int lastReadGroupMessageTime;

		[DataModelProperty(6, "coinsfs", true, false, false, false)]
		[ProtoMember(6)]
		public int? warCoinsForSale;

		[DataModelProperty(7, "cfstm", true, false, false, false)]
		[ProtoMember(7)]
		public int? warCoinsForSaleTime;

		[DataModelProperty(8, "shoa", true, false, false, false)]
		[ProtoMember(8)]
		public bool? showOfflineActivitySummary;

		[DataModelProperty(9, "incs", true, false, false, false)]
		[ProtoMember(9)]
		public int? incomeSalary;

		[ProtoMember(10)]
		[DataModelProperty(10, "inct", true, false, false, false)]
		public int? incomeTournaments;

		[DataModelProperty(11, "incw", true, false, false, false)]
		[ProtoMember(11)]
		public int? incomeWins;

		/// <summary>
		/// attackers is null after deserializing a message with no attackers, since the constructor
		/// creates no list.
		/// </summary>
		[ProtoMember(12)]
		[DataModelProperty(12, "atck", true, false, false, false)]
		public List<LoseAttackInfoProtocolModel> attackers;

		[DataModelProperty(13, "shi", true, false, false, false)]
		[ProtoMember(13)]
		public int? shieldExpireTime;

		public HeroDataOnLoginProtocolModel()
		{
		}

		/// <summary>
		/// Only description is wrapped in quotes; the attackers list prints as its type name.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroDataOnLoginProtocolModel{hero=",
				this.hero,
				", rate=",
				this.rate,
				", description='",
				this.description,
				'\'',
				", warWinTime=",
				this.warWinTime,
				", lastReadGroupMessageTime=",
				this.lastReadGroupMessageTime,
				", warCoinsForSale=",
				this.warCoinsForSale,
				", warCoinsForSaleTime=",
				this.warCoinsForSaleTime,
				", showOfflineActivitySummary=",
				this.showOfflineActivitySummary,
				", incomeSalary=",
				this.incomeSalary,
				", incomeTournaments=",
				this.incomeTournaments,
				", incomeWins=",
				this.incomeWins,
				", attackers=",
				this.attackers,
				", shieldExpireTime=",
				this.shieldExpireTime,
				'}'
			});
		}
	}
}
