/*
 * Carries one level number at member tag 10 for a mail event, as DataModel 7, which the base class
 * includes under tag 1007.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(7)]
	[ProtoContract]
	public sealed class HeroMailEventDataLevelUpProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(10, "l", false, false, false, false)]
		[ProtoMember(10)]
		public int level;
		
		public override string ToString()
		{
			return "HeroMailEventDataLevelUpProtocolModel{" +
			       "level=" + level +
			       "} " + base.ToString();
		}
	}
}
