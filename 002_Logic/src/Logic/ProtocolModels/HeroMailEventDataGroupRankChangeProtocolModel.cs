/*
 * Holds a rank id and its name for a mail event. DataModel 5 matches protobuf include tag 1005 on
 * the base class, and ToString ends with the base subtype text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(5)]
	[ProtoContract]
	public sealed class HeroMailEventDataGroupRankChangeProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "rid", false, false, false, false)]
		[ProtoMember(11)]
		public int rankId;
		
		[DataModelProperty(12, "n", false, false, false, false)]
		[ProtoMember(12)]
		public string rankName;
		
		public override string ToString()
		{
			return "HeroMailEventDataGroupRankChangeProtocolModel{" +
			       "rankId=" + rankId +
			       ", rankName='" + rankName + '\'' +
			       "} " + base.ToString();
		}
	}
}
