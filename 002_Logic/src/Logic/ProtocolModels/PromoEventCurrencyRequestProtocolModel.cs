/*
 * Request for one promo event currency, identified only by its int eventId under tag 1 and key
 * "eid".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class PromoEventCurrencyRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "eid", false, false, false, false)]
		public int eventId;

		public PromoEventCurrencyRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventCurrencyRequestProtocolModel{eventId=",
				this.eventId,
				'}'
			});
		}
	}
}
