/*
 * Serves as the polymorphic root for partial response messages: every subtype inherits a subType
 * byte, a string tag and an optional notification id. On read, protobuf-net picks the concrete
 * subtype from the ProtoInclude tag it was written under, so the include list is the registry of
 * subtypes this base can carry. Derived ToString methods print their own fields, then "} " and
 * this base text.
 */
namespace Logic.ProtocolModels
{
	// Each ProtoInclude tag names one subtype in the encoding, so never renumber or reuse one, and
	// give a new subtype an unused number above the member tags; the list skips 1009, 1041 and
	// 1043 to 1049. PartialScriptPrizeProtocolModel's DataModel(4),
	// PartialSessionTokenProtocolModel's 5 and PartialTaskQuestProtocolModel's 6 each equal their
	// tag minus 1000.
	[DataModel]
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(1001, typeof (PartialHeroChangesProtocolModel))]
	[ProtoBuf.ProtoInclude(1002, typeof (PartialCollectionElementProtocolModel))]
	[ProtoBuf.ProtoInclude(1003, typeof (PartialLastLoginRewardProtocolModel))]
	[ProtoBuf.ProtoInclude(1004, typeof (PartialScriptPrizeProtocolModel))]
	[ProtoBuf.ProtoInclude(1005, typeof (PartialSessionTokenProtocolModel))]
	[ProtoBuf.ProtoInclude(1006, typeof (PartialTaskQuestProtocolModel))]
	[ProtoBuf.ProtoInclude(1007, typeof (PartialFightProtocolModel))]
	[ProtoBuf.ProtoInclude(1008, typeof (PartialPayProtocolModel))]
	[ProtoBuf.ProtoInclude(1010, typeof (PartialConcertChangeProtocolModel))]
	[ProtoBuf.ProtoInclude(1011, typeof (PartialGroupChangeProtocolModel))]
	[ProtoBuf.ProtoInclude(1012, typeof (PartialGroupRevokeProtocolModel))]
	[ProtoBuf.ProtoInclude(1013, typeof (PartialGroupExtendProtocolModel))]
	[ProtoBuf.ProtoInclude(1014, typeof (PartialGroupRegionProtocolModel))]
	[ProtoBuf.ProtoInclude(1015, typeof (PartialM3ProtocolModel))]
	[ProtoBuf.ProtoInclude(1016, typeof (PartialGroupWarBattleProtocolModel))]
	[ProtoBuf.ProtoInclude(1017, typeof (PartialGroupWarImmunityProtocolModel))]
	[ProtoBuf.ProtoInclude(1018, typeof (PartialGroupWarAttackProtocolModel))]
	[ProtoBuf.ProtoInclude(1019, typeof (PartialGroupWarCooldownResetProtocolModel))]
	[ProtoBuf.ProtoInclude(1020, typeof (PartialGroupWarFinishedProtocolModel))]
	[ProtoBuf.ProtoInclude(1021, typeof (PartialGroupWarCooldownPayProtocolModel))]
	[ProtoBuf.ProtoInclude(1022, typeof (PartialGroupWarBuyProtocolModel))]
	[ProtoBuf.ProtoInclude(1023, typeof (PartialGroupNewMessageProtocolModel))]
	[ProtoBuf.ProtoInclude(1024, typeof (PartialDonateVipProtocolModel))]
	[ProtoBuf.ProtoInclude(1025, typeof (PartialPromoEventRewardProtocolModel))]
	[ProtoBuf.ProtoInclude(1026, typeof (PartialEventScoresProtocolModel))]
	[ProtoBuf.ProtoInclude(1027, typeof (PartialCarFactoryResourceProtocolModel))]
	[ProtoBuf.ProtoInclude(1028, typeof (PartialPromoLotteryProtocolModel))]
	[ProtoBuf.ProtoInclude(1029, typeof (PartialEventProgressRewardProtocolModel))]
	[ProtoBuf.ProtoInclude(1030, typeof (PartialEventRatingBonusProtocolModel))]
	[ProtoBuf.ProtoInclude(1031, typeof (PartialEventTitlesProtocolModel))]
	[ProtoBuf.ProtoInclude(1032, typeof (PartialEventTitleGroupProtocolModel))]
	[ProtoBuf.ProtoInclude(1033, typeof (PartialEventTitlePromotionProtocolModel))]
	[ProtoBuf.ProtoInclude(1034, typeof (PartialPvpProtocolModel))]
	[ProtoBuf.ProtoInclude(1035, typeof (PartialPvpStreakRewardProtocolModel))]
	[ProtoBuf.ProtoInclude(1036, typeof (PartialEventCurrencyProtocolModel))]
	[ProtoBuf.ProtoInclude(1037, typeof (PartialGroupWarStartedProtocolModel))]
	[ProtoBuf.ProtoInclude(1038, typeof (PartialRatingEventStatsProtocolModel))]
	[ProtoBuf.ProtoInclude(1039, typeof (PartialHeroRateProtocolModel))]
	[ProtoBuf.ProtoInclude(1040, typeof (PartialAchievementProtocolModel))]
	[ProtoBuf.ProtoInclude(1042, typeof (PartialChargeItemProtocolModel))]
	[ProtoBuf.ProtoInclude(1050, typeof (CheatDungeonResponseProtocolModel))]
	[ProtoBuf.ProtoInclude(1051, typeof (PartialGiftForVipProtocolModel))]
	[ProtoBuf.ProtoInclude(1052, typeof (PartialGroupUpdateInviteRevengeTimeoutProtocolModel))]
	[ProtoBuf.ProtoInclude(1053, typeof (PartialHeroShieldExpireTimeProtocolModel))]
	[ProtoBuf.ProtoInclude(1054, typeof (PartialGroupWarBattleUpdTimeoutsProtocolModel))]
	[ProtoBuf.ProtoInclude(1055, typeof (PartialGroupWarUpdOnlineProtocolModel))]
	public class PartialResponseProtocolModel : AbstractData
	{
		// subType carries the only DataModelProperty here with its last flag set, as
		// DungeonBaseProtocolModel's subType does.
		[DataModelProperty(1, "_t", false, false, false, true)]
		[ProtoBuf.ProtoMember(1)]
		public sbyte subType;

		// tag is a string whose DataModelProperty key is "type"; ToString prints it between single
		// quotes.
		[DataModelProperty(2, "type", false, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public string tag;

		// A null notificationId is left out of the encoding and printed as an empty value.
		[DataModelProperty(3, "_nid", true, false, false, false)]
		[ProtoBuf.ProtoMember(3)]
		public long? notificationId;

		public override string ToString()
		{
			// Subtypes append this after their own fields, giving e.g.
			// "PartialTaskQuestProtocolModel{quest=...} PartialResponseProtocolModel{subType=...,
			// tag='...', notificationId=}".
			return "PartialResponseProtocolModel{subType=" + subType + ", tag='" + tag + '\'' + ", notificationId=" + notificationId + '}';
		}
	}
}
