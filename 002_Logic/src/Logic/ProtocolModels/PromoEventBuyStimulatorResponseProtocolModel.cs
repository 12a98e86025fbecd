/*
 * Response for buying a promo event stimulator, carrying a single UseResultProtocolModel under tag
 * 1 and key "useResult".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class PromoEventBuyStimulatorResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "useResult", true, true, false, false)]
		public UseResultProtocolModel useResult;

		public PromoEventBuyStimulatorResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventBuyStimulatorResponseProtocolModel{useResult=",
				this.useResult,
				'}'
			});
		}
	}
}
