/*
 * Carries one int amount of reals at member tag 10, as DataModel 21 under base include tag 1021.
 * It has the same shape as the DataModel 16 payload.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(21)]
	[ProtoContract]
	public sealed class HeroMailEventDataRealsBackProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(10, "reals", false, false, false, false)]
		[ProtoMember(10)]
		public int reals;
		
		public override string ToString()
		{
			return "HeroMailEventDataRealsBackProtocolModel{" +
			       "reals=" + reals +
			       "} " + base.ToString();
		}
	}
}
