/*
 * Wraps one promo event currency as a partial response under protobuf-net tag 101. ToString prints
 * the currency, then the base class text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(36), ProtoContract, Serializable]
	public sealed class PartialEventCurrencyProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(101, "currency", false, true, false, false), ProtoMember(101)]
		public PromoEventCurrencyProtocolModel currency;

		public override string ToString()
		{
			return "PartialEventCurrencyProtocolModel{currency=" + currency + "} " + base.ToString();
		}
	}
}
