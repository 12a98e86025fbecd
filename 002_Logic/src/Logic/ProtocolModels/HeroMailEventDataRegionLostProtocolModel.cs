/*
 * Holds a region id and the id and name of the group that won it, as DataModel 18 under base
 * include tag 1018. Tags 11 to 13 here hold different fields than tags 11 to 13 in other payloads,
 * which works because each subclass is its own nested message.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(18)]
	[ProtoContract]
	public sealed class HeroMailEventDataRegionLostProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "rgn", false, false, false, false)]
		[ProtoMember(11)]
		public int regionId;
		
		[DataModelProperty(12, "wid", false, false, false, false)]
		[ProtoMember(12)]
		public int winnerGroupId;
		
		[DataModelProperty(13, "wr", false, false, false, false)]
		[ProtoMember(13)]
		public string winnerGroupName;
		
		public override string ToString()
		{
			return "HeroMailEventDataRegionLostProtocolModel{" +
			       "regionId=" + regionId +
			       ", winnerGroupId=" + winnerGroupId +
			       ", winnerGroupName='" + winnerGroupName + '\'' +
			       "} " + base.ToString();
		}
	}
}
