/*
 * Carries a single int time value for a mail event, as DataModel 38, which the base class includes
 * under protobuf tag 1038.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(38)]
	[ProtoContract]
	public sealed class HeroMailEventDataGroupWillNewLeaderProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "time", false, false, false, false)]
		[ProtoMember(11)]
		public int time;
		
		public override string ToString()
		{
			return "HeroMailEventDataGroupWillNewLeaderProtocolModel{" +
			       "time=" + time +
			       "} " + base.ToString();
		}
	}
}
