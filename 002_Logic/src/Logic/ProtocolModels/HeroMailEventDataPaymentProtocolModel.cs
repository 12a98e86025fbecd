/*
 * Carries one int amount of reals at member tag 10 for a mail event, as DataModel 16 under base
 * include tag 1016.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(16)]
	[ProtoContract]
	public sealed class HeroMailEventDataPaymentProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(10, "reals", false, false, false, false)]
		[ProtoMember(10)]
		public int reals;
		
		public override string ToString()
		{
			return "HeroMailEventDataPaymentProtocolModel{" +
			       "reals=" + reals +
			       "} " + base.ToString();
		}
	}
}
