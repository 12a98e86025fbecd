/*
 * Wraps one PromoEventRewardProtocolModel as a mail event, as DataModel 28 under base include tag
 * 1028. ToString delegates to that model's own ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(28)]
	[ProtoContract]
	public sealed class HeroMailEventDataPromoRatingProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(10, "data", false, true, false, false)]
		[ProtoMember(10)]
		public PromoEventRewardProtocolModel data;
		
		public override string ToString()
		{
			return "HeroMailEventDataPromoRatingProtocolModel{" +
			       "data=" + data +
			       "} " + base.ToString();
		}
	}
}
