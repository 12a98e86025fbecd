/*
 * Holds a region id, the place reached and a stars reward for a mail event, as DataModel 10 under
 * base include tag 1010.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(10)]
	[ProtoContract]
	public sealed class HeroMailEventDataRewardedForRegionProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "rgn", false, false, false, false)]
		[ProtoMember(11)]
		public int regionId;
		
		[DataModelProperty(12, "pl", false, false, false, false)]
		[ProtoMember(12)]
		public int place;
		
		/// <summary>
		/// ToString labels it starsReward=, while its DataModelProperty key is stars.
		/// </summary>
		[DataModelProperty(13, "stars", false, false, false, false)]
		[ProtoMember(13)]
		public int starsReward;
		
		public override string ToString()
		{
			return "HeroMailEventDataRewardedForRegionProtocolModel{" +
			       "regionId=" + regionId +
			       ", place=" + place +
			       ", starsReward=" + starsReward +
			       "} " + base.ToString();
		}
	}
}
