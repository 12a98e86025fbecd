/*
 * Holds a region result for a participant: their place, the region id, the winning group's id and
 * name, a medal value and a bonus id. It is stored as DataModel 22 under base include tag 1022.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(22)]
	[ProtoContract]
	public sealed class HeroMailEventDataRegionFighterProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "pl", false, false, false, false)]
		[ProtoMember(11)]
		public int place;
		
		[DataModelProperty(12, "rgn", false, false, false, false)]
		[ProtoMember(12)]
		public int regionId;
		
		[DataModelProperty(13, "wid", false, false, false, false)]
		[ProtoMember(13)]
		public int winnerGroupId;
		
		[DataModelProperty(14, "wr", false, false, false, false)]
		[ProtoMember(14)]
		public string winnerGroupName;
		
		[DataModelProperty(15, "mdl", false, false, false, false)]
		[ProtoMember(15)]
		public int medal;
		
		[DataModelProperty(16, "bns", false, false, false, false)]
		[ProtoMember(16)]
		public int bonusId;
		
		/// <summary>
		/// Example: place=2, regionId=7, winnerGroupId=12, winnerGroupName "Foxes", medal=1 and
		/// bonusId=3 give {place=2, regionId=7, winnerGroupId=12, winnerGroupName='Foxes', medal=1,
		/// bonusId=3} followed by a space and the base text.
		/// </summary>
		public override string ToString()
		{
			return "HeroMailEventDataRegionFighterProtocolModel{" +
			       "place=" + place +
			       ", regionId=" + regionId +
			       ", winnerGroupId=" + winnerGroupId +
			       ", winnerGroupName='" + winnerGroupName + '\'' +
			       ", medal=" + medal +
			       ", bonusId=" + bonusId +
			       "} " + base.ToString();
		}
	}
}
