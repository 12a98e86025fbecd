/*
 * Carries the hero's PvP state as protobuf field 1 in reply to buying a rating bonus.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PvpBuyRatingBonusResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "pvp", true, false, false, false), ProtoMember(1)]
		public HeroPvpProtocolModel pvp;

		public override string ToString()
		{
			return "PvpBuyRatingBonusResponseProtocolModel{pvp=" + pvp + "}";
		}
	}
}
