/*
 * Holds a tote id, a currency number and an amount for a mail event, as DataModel 42 under base
 * include tag 1042. Its fields and tags match DataModel 41, so only the include tag tells the two
 * apart in serialized data.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(42)]
	[ProtoContract]
	public sealed class HeroMailEventDataToteRewardProtocolModel : HeroMailEventDataProtocolModel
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
			return "HeroMailEventDataToteRewardProtocolModel{" +
			       "toteId=" + toteId +
			       ", currency=" + currency +
			       ", amount=" + amount +
			       "} " + base.ToString();
		}
	}
}
