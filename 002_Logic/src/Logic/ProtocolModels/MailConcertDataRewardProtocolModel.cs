/*
 * Links one nominationId to an optional ConcertWinnerPrizeProtocolModel. The prize has the first
 * and second flags set and stays null when tag 2 is absent.
 */
using ProtoBuf;
using Logic.ProtocolModels;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class MailConcertDataRewardProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "nid", false, false, false, false)]
		public int nominationId;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "prize", true, true, false, false)]
		public ConcertWinnerPrizeProtocolModel prize;
		
		public override string ToString()
		{
			return "MailConcertDataRewardProtocolModel{" +
				"nominationId=" + nominationId +
				", prize=" + prize +
				"}";
		}
	}
}
