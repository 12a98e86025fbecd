/*
 * Gathers what a client receives at hero login into one protobuf message: the hero's own data,
 * abilities, buffs, items, slot counts and prices, hints, mini-game and collection state, group,
 * quests, achievements, promo events, dungeons, titles, war info, a server time, notifications and
 * tote rewards. Nested messages such as HeroDataOnLoginProtocolModel,
 * CollectionMiniGameProtocolModel and ClientConfigProtocolModel are placed into it as fields. Most
 * members are nullable or references that stay null when absent; heroId, backpackSlotCount, the
 * two match-3 values, eventTitleTime, now, converionPassed and login are plain values that read as
 * 0 or false when missing.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class HeroLoginDataResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Of the nested messages, only hero has the first DataModelProperty flag clear.
		/// </summary>
		[DataModelProperty(1, "hero", false, false, false, false)]
		[ProtoMember(1)]
		public HeroDataOnLoginProtocolModel hero;

		[DataModelProperty(2, "top", true, false, false, false)]
		[ProtoMember(2)]
		public GetRatingTopResponseProtocolModel topRatedHeroes;

		[ProtoMember(3)]
		[DataModelProperty(3, "abilities", true, false, false, false)]
		public List<HeroAbilityProtocolModel> abilities;

		[ProtoMember(4)]
		[DataModelProperty(4, "hid", false, false, false, false)]
		public int heroId;

		/// <summary>
		/// Tags jump from 5 to 8 here and later from 12 to 20; numbers 6, 7 and 13 to 19 are not
		/// used by any field in this class.
		/// </summary>
		[ProtoMember(5)]
		[DataModelProperty(5, "buffs", true, false, false, false)]
		public List<BuffProtocolModel> buffs;

		[DataModelProperty(8, "items", true, false, false, false)]
		[ProtoMember(8)]
		public List<ItemProtocolModel> items;

		/// <summary>
		/// backpackSlotCount is a plain int while backpackSlotPrice and both battle slot values are
		/// int?, so a missing count reads as 0 but a missing price stays null.
		/// </summary>
		[DataModelProperty(9, "slots", false, false, false, false)]
		[ProtoMember(9)]
		public int backpackSlotCount;

		[ProtoMember(10)]
		[DataModelProperty(10, "slotp", true, false, false, false)]
		public int? backpackSlotPrice;

		[ProtoMember(11)]
		[DataModelProperty(11, "bts", true, false, false, false)]
		public int? battleSlotCount;

		[DataModelProperty(12, "btsp", true, false, false, false)]
		[ProtoMember(12)]
		public int? battleSlotPrice;

		[DataModelProperty(20, "chnt", true, false, false, false)]
		[ProtoMember(20)]
		public CharacterHintContainerProtocolModel characterHints;

		[ProtoMember(21)]
		[DataModelProperty(21, "rhnt", true, false, false, false)]
		public RestoreHintsProtocolModel restoreHints;

		/// <summary>
		/// match3NextTime and match3PayCount are plain ints; protobuf-net skips zero values by
		/// default, so 0 cannot be told apart from unsent.
		/// </summary>
		[DataModelProperty(22, "m3next", false, false, false, false)]
		[ProtoMember(22)]
		public int match3NextTime;

		[ProtoMember(23)]
		[DataModelProperty(23, "m3payCnt", false, false, false, false)]
		public int match3PayCount;

		[ProtoMember(24)]
		[DataModelProperty(24, "colls", true, false, false, false)]
		public List<HeroCollectionProtocolModel> collections;

		/// <summary>
		/// Carries one CollectionMiniGameProtocolModel, whose field and bonuses lists stay null
		/// when empty on the wire.
		/// </summary>
		[ProtoMember(25)]
		[DataModelProperty(25, "collGame", true, false, false, false)]
		public CollectionMiniGameProtocolModel collectionMiniGame;

		[DataModelProperty(26, "group", true, false, false, false)]
		[ProtoMember(26)]
		public GroupInfoResponseProtocolModel group;

		[ProtoMember(27)]
		[DataModelProperty(27, "aqs", true, false, false, false)]
		public List<TaskQuestProtocolModel> quests;

		[ProtoMember(28)]
		[DataModelProperty(28, "mmbId", true, false, false, false)]
		public string mechBattleId;

		[DataModelProperty(29, "achvs", true, false, false, false)]
		[ProtoMember(29)]
		public List<AchievementProtocolModel> achievements;

		[ProtoMember(30)]
		[DataModelProperty(30, "sprt", true, false, false, false)]
		public SpiritProtocolModel spirit;

		[ProtoMember(31)]
		[DataModelProperty(31, "nflg", true, false, false, false)]
		public int? notifications;

		[ProtoMember(32)]
		[DataModelProperty(32, "chtkn", true, false, false, false)]
		public string chatToken;

		[DataModelProperty(33, "prmlst", true, false, false, false)]
		[ProtoMember(33)]
		public List<PromoEventProtocolModel> eventList;

		[ProtoMember(34)]
		[DataModelProperty(34, "prmrt", true, false, false, false)]
		public List<PromoEventRatingProtocolModel> eventRatings;

		/// <summary>
		/// promoBuffs is the only member here with the second DataModelProperty flag set.
		/// </summary>
		[DataModelProperty(35, "promoBuffs", true, true, false, false)]
		[ProtoMember(35)]
		public PromoEventListBuffsResponseProtocolModel promoBuffs;

		[DataModelProperty(36, "prlot", true, false, false, false)]
		[ProtoMember(36)]
		public PartialPromoLotteryProtocolModel promoLottery;

		/// <summary>
		/// eventNextTimeMs is a long?, unlike the int? times elsewhere in this class.
		/// </summary>
		[ProtoMember(37)]
		[DataModelProperty(37, "prmntm", true, false, false, false)]
		public long? eventNextTimeMs;

		[DataModelProperty(38, "dngs", true, false, false, false)]
		[ProtoMember(38)]
		public DungeonListResponseProtocolModel dungeons;

		[DataModelProperty(39, "evc", true, false, false, false)]
		[ProtoMember(39)]
		public PromoEventCurrencyProtocolModel eventCurrency;

		[ProtoMember(40)]
		[DataModelProperty(40, "titles", true, false, false, false)]
		public List<EventTitleDataProtocolModel> titles;

		[ProtoMember(41)]
		[DataModelProperty(41, "evtltm", false, false, false, false)]
		public int eventTitleTime;

		/// <summary>
		/// eventTitleProtection is a bool?, so it can carry an explicit false as well as no value.
		/// </summary>
		[ProtoMember(42)]
		[DataModelProperty(42, "evtpr", true, false, false, false)]
		public bool? eventTitleProtection;

		[DataModelProperty(43, "evst", true, false, false, false)]
		[ProtoMember(43)]
		public List<RatingEventStatsProtocolModel> eventStats;

		/// <summary>
		/// averagePoints holds strings and, unlike the other lists here, has the first
		/// DataModelProperty flag clear; with no elements it still reads back as null.
		/// </summary>
		[ProtoMember(44)]
		[DataModelProperty(44, "avg", false, false, false, false)]
		public List<string> averagePoints;

		[ProtoMember(45)]
		[DataModelProperty(45, "war", true, false, false, false)]
		public WarInfoResponseProtocolModel war;

		/// <summary>
		/// After war's tag 45 the numbering resumes at 50; 46 to 49, 52, 54 and 57 to 59 are unused
		/// here, so a new field needs a tag outside every number already taken.
		/// </summary>
		[DataModelProperty(50, "stm", false, false, false, false)]
		[ProtoMember(50)]
		public long now;

		/// <summary>
		/// The field converionPassed is written under the key "payer"; ToString prints it by its
		/// field name.
		/// </summary>
		[ProtoMember(51)]
		[DataModelProperty(51, "payer", false, false, false, false)]
		public bool converionPassed;

		[ProtoMember(53)]
		[DataModelProperty(53, "login", false, false, false, false)]
		public bool login;

		[ProtoMember(55)]
		[DataModelProperty(55, "pbutm", true, false, false, false)]
		public int? promoBuffUnlockTime;

		[ProtoMember(56)]
		[DataModelProperty(56, "stt", true, false, false, false)]
		public string timeToken;

		[ProtoMember(60)]
		[DataModelProperty(60, "offntf", true, false, false, false)]
		public List<PartialResponseProtocolModel> offlineNotifications;

		/// <summary>
		/// Carries the ClientConfigProtocolModel pair of cars and achievements flags under tag 61.
		/// </summary>
		[DataModelProperty(61, "conf", true, false, false, false)]
		[ProtoMember(61)]
		public ClientConfigProtocolModel config;

		/// <summary>
		/// Each ToteRewardInfoProtocolModel entry holds a tote id, a start battle time, a stake win
		/// and a currency.
		/// </summary>
		[DataModelProperty(62, "tote", true, false, false, false)]
		[ProtoMember(62)]
		public List<ToteRewardInfoProtocolModel> toteInfo;

		public HeroLoginDataResponseProtocolModel()
		{
		}

		/// <summary>
		/// mechBattleId, chatToken and timeToken are wrapped in single quotes; nested messages
		/// print through their own ToString and lists print their type name, so this text does not
		/// show list contents.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroLoginDataResponseProtocolModel{hero=",
				this.hero,
				", topRatedHeroes=",
				this.topRatedHeroes,
				", abilities=",
				this.abilities,
				", heroId=",
				this.heroId,
				", buffs=",
				this.buffs,
				", items=",
				this.items,
				", backpackSlotCount=",
				this.backpackSlotCount,
				", backpackSlotPrice=",
				this.backpackSlotPrice,
				", battleSlotCount=",
				this.battleSlotCount,
				", battleSlotPrice=",
				this.battleSlotPrice,
				", characterHints=",
				this.characterHints,
				", restoreHints=",
				this.restoreHints,
				", match3NextTime=",
				this.match3NextTime,
				", match3PayCount=",
				this.match3PayCount,
				", collections=",
				this.collections,
				", collectionMiniGame=",
				this.collectionMiniGame,
				", group=",
				this.group,
				", quests=",
				this.quests,
				", mechBattleId='",
				this.mechBattleId,
				'\'',
				", achievements=",
				this.achievements,
				", spirit=",
				this.spirit,
				", notifications=",
				this.notifications,
				", chatToken='",
				this.chatToken,
				'\'',
				", eventList=",
				this.eventList,
				", eventRatings=",
				this.eventRatings,
				", promoBuffs=",
				this.promoBuffs,
				", promoLottery=",
				this.promoLottery,
				", eventNextTimeMs=",
				this.eventNextTimeMs,
				", dungeons=",
				this.dungeons,
				", eventCurrency=",
				this.eventCurrency,
				", titles=",
				this.titles,
				", eventTitleTime=",
				this.eventTitleTime,
				", eventTitleProtection=",
				this.eventTitleProtection,
				", eventStats=",
				this.eventStats,
				", averagePoints=",
				this.averagePoints,
				", war=",
				this.war,
				", now=",
				this.now,
				", converionPassed=",
				this.converionPassed,
				", login=",
				this.login,
				", promoBuffUnlockTime=",
				this.promoBuffUnlockTime,
				", timeToken='",
				this.timeToken,
				'\'',
				", offlineNotifications=",
				this.offlineNotifications,
				", config=",
				this.config,
				", toteInfo=",
				this.toteInfo,
				'}'
			});
		}
	}
}
