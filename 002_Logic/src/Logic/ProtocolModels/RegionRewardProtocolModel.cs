/*
 * Holds one region reward: the region id, the place, a medal, a bonus id, its value and an until
 * time, all as plain ints in protobuf fields 1 to 6.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RegionRewardProtocolModel : AbstractData
	{
		[DataModelProperty(1, "regionId", false, false, false, false), ProtoMember(1)]
		public int regionId;

		/// <summary>
		/// The key here is "rating", while the member is called place.
		/// </summary>
		[DataModelProperty(2, "rating", false, false, false, false), ProtoMember(2)]
		public int place;

		[DataModelProperty(3, "medal", false, false, false, false), ProtoMember(3)]
		public int medal;

		[DataModelProperty(4, "bonus", false, false, false, false), ProtoMember(4)]
		public int bonusId;

		[DataModelProperty(5, "value", false, false, false, false), ProtoMember(5)]
		public int value;

		[DataModelProperty(6, "end", false, false, false, false), ProtoMember(6)]
		public int until;

		public override string ToString()
		{
			return "RegionRewardProtocolModel{regionId=" + regionId + ", place=" + place + ", medal=" + medal + ", bonusId=" + bonusId + ", value=" + value + ", until=" + until + "}";
		}
	}
}
