/*
 * Holds the player's own rate and fame as plain ints, plus the group's rate and fame as nullable
 * ints. The group values stay null when the message has none.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RatingMyResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "rate", false, false, false, false), ProtoMember(1)]
		public int rate;

		[DataModelProperty(2, "fame", false, false, false, false), ProtoMember(2)]
		public int fame;

		[DataModelProperty(3, "grate", true, false, false, false), ProtoMember(3)]
		public int? groupRate;

		[DataModelProperty(4, "gfame", true, false, false, false), ProtoMember(4)]
		public int? groupFame;

		public override string ToString()
		{
			return "RatingMyResponseProtocolModel{rate=" + rate + ", fame=" + fame + ", groupRate=" + groupRate + ", groupFame=" + groupFame + "}";
		}
	}
}
