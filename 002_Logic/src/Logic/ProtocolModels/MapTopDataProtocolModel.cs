/*
 * One row of a map top list: an id, a name, a score and a class id.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class MapTopDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		/// <summary>
		/// name is the only nullable field. The three int fields read as 0 when they are missing.
		/// </summary>
		[DataModelProperty(2, "name", true, false, false, false), ProtoMember(2)]
		public string name;

		[DataModelProperty(3, "score", false, false, false, false), ProtoMember(3)]
		public int score;

		[DataModelProperty(4, "classId", false, false, false, false), ProtoMember(4)]
		public int classId;

		public override string ToString()
		{
			return "MapTopDataProtocolModel{id=" + id + ", name=" + name + ", score=" + score + ", classId=" + classId + "}";
		}
	}
}
