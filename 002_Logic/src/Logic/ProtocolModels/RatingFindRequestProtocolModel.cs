/*
 * A search request for a rating table: a type string, a page number and a name to look for, in
 * protobuf fields 1 to 3.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RatingFindRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "type", true, false, false, false), ProtoMember(1)]
		public string type;

		[DataModelProperty(2, "page", false, false, false, false), ProtoMember(2)]
		public int page;

		[DataModelProperty(3, "name", true, false, false, false), ProtoMember(3)]
		public string name;

		public override string ToString()
		{
			return "RatingFindRequestProtocolModel{type=" + type + ", page=" + page + ", name=" + name + "}";
		}
	}
}
