/*
 * Request to remove a friend, holding a nullable friendId under key "friend", so it can be left
 * out of the stream.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteRemoveFriendRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "friend", true, false, false, false, "0")]
		public int? friendId;

		public NoteRemoveFriendRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteRemoveFriendRequestProtocolModel{friendId=",
				this.friendId,
				'}'
			});
		}
	}
}
