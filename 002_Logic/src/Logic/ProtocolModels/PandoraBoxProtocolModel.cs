/*
 * Extends ItemProtocolModel with Pandora box state. It adds tags 101 to 108 for try counters,
 * refresh and restore times, content number and positions, an optional roll price, and an optional
 * roll number. protobuf-net nests these under the base class's include tag 1011, so base item
 * fields and these fields travel together.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// The number 11 given to DataModel matches the last digits of include tag 1011 on
	/// ItemProtocolModel. The upgrade counterpart carries the same 11.
	/// </summary>
	[DataModel(11)]
	[ProtoContract]
	public sealed class PandoraBoxProtocolModel : ItemProtocolModel
	{
		/// <summary>
		/// Tags start at 101 so they cannot collide with base tags 1 to 21 or include tags 1001 and
		/// up.
		/// </summary>
		[ProtoMember(101)]
		[DataModelProperty(101, "tc", false, false, false, false)]
		public int triesCount;
		
		[ProtoMember(102)]
		[DataModelProperty(102, "mx", false, false, false, false)]
		public int maxCount;
		
		[ProtoMember(103)]
		[DataModelProperty(103, "ntm", false, false, false, false)]
		public int nextTryRefreshTime;
		
		[ProtoMember(104)]
		[DataModelProperty(104, "rtm", false, false, false, false)]
		public int restoreTime;
		
		[ProtoMember(105)]
		[DataModelProperty(105, "ctnt", false, false, false, false)]
		public int contentNum;
		
		[ProtoMember(106)]
		[DataModelProperty(106, "rl", true, false, false, false)]
		public CustomPriceProtocolModel rollPrice;
		
		[ProtoMember(107)]
		[DataModelProperty(107, "ctpos", true, false, false, false)]
		public int[] contentPositions;
		
		/// <summary>
		/// The only property here that takes an extra string argument, "-1". In C# the field itself
		/// still defaults to null when tag 108 is absent.
		/// </summary>
		[ProtoMember(108)]
		[DataModelProperty(108, "rlnum", true, false, false, false, "-1")]
		public int? rollNum;
		
		/// <summary>
		/// Prints this class's fields, then appends the base ItemProtocolModel string after "} ".
		/// contentPositions prints as its array type name.
		/// </summary>
		public override string ToString()
		{
			return "PandoraBoxProtocolModel{" +
				"triesCount=" + triesCount +
				", maxCount=" + maxCount +
				", nextTryRefreshTime=" + nextTryRefreshTime +
				", restoreTime=" + restoreTime +
				", contentNum=" + contentNum +
				", rollPrice=" + rollPrice +
				", contentPositions=" + contentPositions +
				", rollNum=" + rollNum +
				"} " + base.ToString();
		}
	}
}
