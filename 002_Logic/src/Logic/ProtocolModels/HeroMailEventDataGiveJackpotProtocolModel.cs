/*
 * Holds a tote id, a currency number and an amount for one mail event, as DataModel 41, which the
 * base class includes under protobuf tag 1041. Its fields and tags match the DataModel 42 payload,
 * but it is a separate subtype.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(41)]
	[ProtoContract]
	public sealed class HeroMailEventDataGiveJackpotProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "id", false, false, false, false)]
		[ProtoMember(11)]
		public int toteId;
		
		[DataModelProperty(12, "c", false, false, false, false)]
		[ProtoMember(12)]
		public int currency;
		
		[DataModelProperty(13, "a", false, false, false, false)]
		[ProtoMember(13)]
		public int amount;
		
		public override string ToString()
		{
			return "HeroMailEventDataGiveJackpotProtocolModel{" +
			       "toteId=" + toteId +
			       ", currency=" + currency +
			       ", amount=" + amount +
			       "} " + base.ToString();
		}
	}
}
