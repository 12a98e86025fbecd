/*
 * Holds one friend entry: a nested note, the name, an online flag, the level and an optional group
 * id and group name, at protobuf-net tags 1 to 6. It has the same fields as the enemy entry except
 * the time.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class FriendProtocolModel : AbstractData
	{
		public FriendProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "note", false, true, false, false)]
		public HeroNoteFriendProtocolModel note;

		[DataModelProperty(2, "n", false, false, false, false)]
		[ProtoMember(2)]
		public string name;

		/// <summary>
		/// Plain bool, so an offline entry reads back as false whether or not the tag was written.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "online", false, false, false, false)]
		public bool online;

		[DataModelProperty(4, "l", false, false, false, false)]
		[ProtoMember(4)]
		public int level;

		[ProtoMember(5)]
		[DataModelProperty(5, "grId", true, false, false, false)]
		public int? groupId;

		[DataModelProperty(6, "gn", true, false, false, false)]
		[ProtoMember(6)]
		public string groupName;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"FriendProtocolModel{note=",
				this.note,
				", name='",
				this.name,
				'\'',
				", online=",
				this.online,
				", level=",
				this.level,
				", groupId=",
				this.groupId,
				", groupName='",
				this.groupName,
				'\'',
				'}'
			});
		}
	}
}
