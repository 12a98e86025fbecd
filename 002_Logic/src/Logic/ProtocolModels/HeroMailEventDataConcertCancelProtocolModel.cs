/*
 * Describes a cancelled concert inside a mail event: two plain integer ids plus four nullable
 * fields that may be absent, all mapped to protobuf-net members 11 through 16 (0x10).
 */
namespace Logic.ProtocolModels
{
	using System;
	using proto.protobuf.util;
	using ProtoBuf;

	[DataModel(0x11), ProtoContract]
	public sealed class HeroMailEventDataConcertCancelProtocolModel : HeroMailEventDataProtocolModel
	{
		[ProtoMember(11), DataModelProperty(11, "id", false, false, false, false)]
		public int concertId;
		[ProtoMember(12), DataModelProperty(12, "pid", false, false, false, false)]
		public int concertPrototypeId;
		[ProtoMember(13), DataModelProperty(13, "rm", true, false, false, false)]
		public Nullable<bool> isRemoved;
		[ProtoMember(14), DataModelProperty(14, "winId", true, false, false, false)]
		public Nullable<int> winConcertId;
		[DataModelProperty(15, "l", true, false, false, false), ProtoMember(15)]
		public Nullable<int> minLevel;
		[ProtoMember(0x10), DataModelProperty(0x10, "L", true, false, false, false)]
		public Nullable<int> maxLevel;

		public HeroMailEventDataConcertCancelProtocolModel()
		{
		}

		public override string ToString()
		{
			// Nullable fields with no value print as nothing, so a cancel holding only the two ids
			// renders as isRemoved=, winConcertId=, minLevel=, maxLevel= before the base text.
			return "HeroMailEventDataConcertCancelProtocolModel{concertId=" + this.concertId + ", concertPrototypeId=" + this.concertPrototypeId + ", isRemoved=" + this.isRemoved + ", winConcertId=" + this.winConcertId + ", minLevel=" + this.minLevel + ", maxLevel=" + this.maxLevel + "} " + base.ToString();
		}
	}
}
