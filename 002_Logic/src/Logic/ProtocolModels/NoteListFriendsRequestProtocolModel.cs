/*
 * Request holding an optional skip offset for the friends list; a null skip is not written to the
 * stream and prints as empty.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteListFriendsRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "skip", true, false, false, false, "0")]
		[ProtoMember(1)]
		public int? skip;

		public NoteListFriendsRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListFriendsRequestProtocolModel{skip=",
				this.skip,
				'}'
			});
		}
	}
}
