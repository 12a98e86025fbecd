/*
 * Response for removing a friend; the field is friendHeroId in C# but its DataModelProperty key is
 * "id".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class NoteRemoveFriendResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int friendHeroId;

		public NoteRemoveFriendResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"NoteRemoveFriendResponseProtocolModel{friendHeroId=",
				this.friendHeroId,
				'}'
			});
		}
	}
}
