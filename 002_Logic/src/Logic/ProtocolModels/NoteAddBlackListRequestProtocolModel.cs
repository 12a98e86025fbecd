/*
 * Request that adds a black-list entry: an int id and an optional comment, at protobuf-net tags 1
 * and 2; ToString prints a null comment as ''.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class NoteAddBlackListRequestProtocolModel : AbstractData
	{
		public NoteAddBlackListRequestProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;

		[DataModelProperty(2, "comment", true, false, false, false)]
		[ProtoMember(2)]
		public string comment;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteAddBlackListRequestProtocolModel{id=",
				this.id,
				", comment='",
				this.comment,
				'\'',
				'}'
			});
		}
	}
}
