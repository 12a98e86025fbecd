/*
 * Base type for the mail event payloads. It holds the subtype number, and its ProtoInclude list
 * tells protobuf-net which subclass to build when reading. When an object is serialized through
 * this base type, protobuf-net writes subtype at field 1 and the subclass's fields inside a nested
 * field numbered by the include tag, so one stream can carry any listed payload. Because each
 * subclass gets its own nested message, subclasses can reuse member tags such as 11 for unrelated
 * fields. As an example of the numbering, DataModel(31) on the title promotion payload pairs with
 * tag 1031, and DataModel(1) on the join request pairs with 1001.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	// Include tags must stay unique and unchanged and must not clash with member tag 1 below.
	// Renumbering one would stop data that was already stored or sent from being read as the right
	// subclass.
	[ProtoInclude(1031, typeof(HeroMailEventDataEventTitlePromotedProtocolModel))]
	[ProtoContract]
	[DataModel]
	[ProtoInclude(1001, typeof(HeroMailEventDataGroupJoinRequestProtocolModel))]
	[ProtoInclude(1002, typeof(HeroMailEventDataNewMemberProtocolModel))]
	[ProtoInclude(1003, typeof(HeroMailEventDataDeleteMemberProtocolModel))]
	[ProtoInclude(1004, typeof(HeroMailEventDataGroupCreatedProtocolModel))]
	[ProtoInclude(1005, typeof(HeroMailEventDataGroupRankChangeProtocolModel))]
	[ProtoInclude(1006, typeof(HeroMailEventDataGroupNewLeaderProtocolModel))]
	[ProtoInclude(1007, typeof(HeroMailEventDataLevelUpProtocolModel))]
	[ProtoInclude(1008, typeof(HeroMailEventDataWorkFinishedProtocolModel))]
	[ProtoInclude(1009, typeof(HeroMailEventDataWorkCanceledProtocolModel))]
	[ProtoInclude(1010, typeof(HeroMailEventDataRewardedForRegionProtocolModel))]
	[ProtoInclude(1012, typeof(HeroMailEventDataDeleteGroupProtocolModel))]
	[ProtoInclude(1013, typeof(HeroMailEventDataMailProtocolModel))]
	[ProtoInclude(1014, typeof(HeroMailEventDataConcertProtocolModel))]
	[ProtoInclude(1015, typeof(HeroMailEventDataTradeProtocolModel))]
	[ProtoInclude(1016, typeof(HeroMailEventDataPaymentProtocolModel))]
	[ProtoInclude(1017, typeof(HeroMailEventDataConcertCancelProtocolModel))]
	[ProtoInclude(1018, typeof(HeroMailEventDataRegionLostProtocolModel))]
	[ProtoInclude(1021, typeof(HeroMailEventDataRealsBackProtocolModel))]
	[ProtoInclude(1022, typeof(HeroMailEventDataRegionFighterProtocolModel))]
	[ProtoInclude(1023, typeof(HeroMailEventDataNewLevelPointsProtocolModel))]
	[ProtoInclude(1024, typeof(HeroMailEventDataNpcBattleProtocolModel))]
	[ProtoInclude(1025, typeof(HeroMailEventDataWarStartProtocolModel))]
	[ProtoInclude(1026, typeof(HeroMailEventDataWarFinishProtocolModel))]
	[ProtoInclude(1027, typeof(HeroMailEventDataVipDonatedProtocolModel))]
	[ProtoInclude(1028, typeof(HeroMailEventDataPromoRatingProtocolModel))]
	[ProtoInclude(1029, typeof(HeroMailEventDataPresentDonatedProtocolModel))]
	[ProtoInclude(1030, typeof(HeroMailEventDataPromoBuffAppliedProtocolModel))]
	[ProtoInclude(1032, typeof(HeroMailEventDataConfirmInviteProtocolModel))]
	[ProtoInclude(1033, typeof(HeroMailEventDataGiftForVipProtocolModel))]
	[ProtoInclude(1034, typeof(HeroMailEventDataItemLostProtocolModel))]
	[ProtoInclude(1035, typeof(HeroMailEventDataAdminMessageProtocolModel))]
	[ProtoInclude(1036, typeof(HeroMailEventDataItemWillLostProtocolModel))]
	[ProtoInclude(1037, typeof(HeroMailEventDataGroupTitleChangeProtocolModel))]
	[ProtoInclude(1038, typeof(HeroMailEventDataGroupWillNewLeaderProtocolModel))]
	[ProtoInclude(1039, typeof(HeroMailEventDataInAppSubscriptionExpiringProtocolModel))]
	[ProtoInclude(1040, typeof(HeroMailEventDataInAppSubscriptionExpiredProtocolModel))]
	[ProtoInclude(1041, typeof(HeroMailEventDataGiveJackpotProtocolModel))]
	[ProtoInclude(1042, typeof(HeroMailEventDataToteRewardProtocolModel))]
	[ProtoInclude(1043, typeof(HeroMailEventDataToteParticipantProtocolModel))]
	public class HeroMailEventDataProtocolModel : AbstractData
	{
		// Subclass ToString methods that call base.ToString() end with this value, after their own
		// closing brace and a space.
		[DataModelProperty(1, "t", false, false, false, true)]
		[ProtoMember(1)]
		public int subtype;
		
		// Example: subtype 5 gives HeroMailEventDataProtocolModel{subtype=5}.
		public override string ToString() => "HeroMailEventDataProtocolModel{" +
		                                     "subtype=" + subtype +
		                                     '}';
	}
}
