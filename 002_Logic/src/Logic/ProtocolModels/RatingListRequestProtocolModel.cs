/*
 * Asks for one page of a rating table, chosen by the type and time strings and by the class and
 * level ids, with an optional score.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RatingListRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "type", true, false, false, false), ProtoMember(1)]
		public string type;

		[DataModelProperty(2, "time", true, false, false, false), ProtoMember(2)]
		public string time;

		[DataModelProperty(3, "page", false, false, false, false), ProtoMember(3)]
		public int page;

		[DataModelProperty(4, "classId", false, false, false, false), ProtoMember(4)]
		public int classId;

		[DataModelProperty(5, "levelId", false, false, false, false), ProtoMember(5)]
		public int levelId;

		/// <summary>
		/// This is the only nullable number here, and protobuf leaves it out when it is null, while
		/// the int fields always hold a value, 0 by default.
		/// </summary>
		[DataModelProperty(6, "score", true, false, false, false), ProtoMember(6)]
		public int? score;

		public override string ToString()
		{
			return "RatingListRequestProtocolModel{type=" + type + ", time=" + time + ", page=" + page + ", classId=" + classId + ", levelId=" + levelId + ", score=" + score + "}";
		}
	}
}
