/*
 * Response page for the friends list: total, FriendProtocolModel messages, skip and a long time,
 * matching the enemies and black-list pages.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class NoteListFriendsResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "total", false, false, false, false)]
		public int total;

		/// <summary>
		/// ToString prints this List's type name rather than its items, and prints nothing if it is
		/// null.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(2, "msgs", false, false, false, false)]
		public List<FriendProtocolModel> messages;

		[DataModelProperty(3, "skip", false, false, false, false)]
		[ProtoMember(3)]
		public int skip;

		[ProtoMember(4)]
		[DataModelProperty(4, "tm", false, false, false, false)]
		public long time;

		public NoteListFriendsResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteListFriendsResponseProtocolModel{total=",
				this.total,
				", messages=",
				this.messages,
				", skip=",
				this.skip,
				", time=",
				this.time,
				'}'
			});
		}
	}
}
