/*
 * Holds one enemy entry: a nested note, the name, an online flag, the level, an optional group id
 * and group name, and an optional time. Each field's protobuf-net tag equals its DataModelProperty
 * index, and only the nullable groupId, groupName and time have true as the third attribute
 * argument.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class EnemyProtocolModel : AbstractData
	{
		public EnemyProtocolModel()
		{
		}

		[DataModelProperty(1, "note", false, true, false, false)]
		[ProtoMember(1)]
		public HeroNoteEnemyProtocolModel note;

		[DataModelProperty(2, "n", false, false, false, false)]
		[ProtoMember(2)]
		public string name;

		[ProtoMember(3)]
		[DataModelProperty(3, "online", false, false, false, false)]
		public bool online;

		[DataModelProperty(4, "l", false, false, false, false)]
		[ProtoMember(4)]
		public int level;

		[ProtoMember(5)]
		[DataModelProperty(5, "grId", true, false, false, false)]
		public int? groupId;

		[ProtoMember(6)]
		[DataModelProperty(6, "gn", true, false, false, false)]
		public string groupName;

		/// <summary>
		/// Nullable long, so protobuf-net writes tag 7 only when a time is set, and ToString then
		/// prints "time=" with nothing after it.
		/// </summary>
		[ProtoMember(7)]
		[DataModelProperty(7, "tm", true, false, false, false)]
		public long? time;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"EnemyProtocolModel{note=",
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
				", time=",
				this.time,
				'}'
			});
		}
	}
}
