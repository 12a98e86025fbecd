/*
 * Holds a leader's hero id and name for a mail event. It is stored as DataModel 6 and included by
 * the base class under protobuf tag 1006, and ToString appends the base subtype text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(6)]
	[ProtoContract]
	public sealed class HeroMailEventDataGroupNewLeaderProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "ldrId", false, false, false, false)]
		[ProtoMember(11)]
		public int leaderId;
		
		[DataModelProperty(12, "n", false, false, false, false)]
		[ProtoMember(12)]
		public string leaderName;
		
		public override string ToString()
		{
			return "HeroMailEventDataGroupNewLeaderProtocolModel{" +
			       "leaderId=" + leaderId +
			       ", leaderName='" + leaderName + '\'' +
			       "} " + base.ToString();
		}
	}
}
