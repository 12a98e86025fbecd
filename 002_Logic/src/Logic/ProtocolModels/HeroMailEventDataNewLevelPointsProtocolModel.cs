/*
 * Carries one level number at member tag 10 for a mail event, as DataModel 23 under base include
 * tag 1023. It has the same shape as the DataModel 7 payload.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(23)]
	[ProtoContract]
	public sealed class HeroMailEventDataNewLevelPointsProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(10, "l", false, false, false, false)]
		[ProtoMember(10)]
		public int level;
		
		public override string ToString()
		{
			return "HeroMailEventDataNewLevelPointsProtocolModel{" +
			       "level=" + level +
			       "} " + base.ToString();
		}
	}
}
