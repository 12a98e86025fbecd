/*
 * Holds one black-list entry for the wire: a nested note, the hero's name and level, and an
 * optional group id and group name. Each field's protobuf-net tag equals the first argument of its
 * DataModelProperty.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class BlackListProtocolModel : AbstractData
	{
		public BlackListProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "note", false, true, false, false)]
		public HeroNoteBlackListProtocolModel note;

		[ProtoMember(2)]
		[DataModelProperty(2, "n", false, false, false, false)]
		public string name;

		[DataModelProperty(3, "l", false, false, false, false)]
		[ProtoMember(3)]
		public int level;

		[DataModelProperty(4, "grId", true, false, false, false)]
		[ProtoMember(4)]
		public int? groupId;

		[ProtoMember(5)]
		[DataModelProperty(5, "gn", true, false, false, false)]
		public string groupName;

		public override string ToString()
		{
			// String.Concat prints a null string, or a groupId with no value, as empty text, so an
			// entry without a group shows "groupId=, groupName=''".
			return string.Concat(new object[]
			{
				"BlackListProtocolModel{note=",
				this.note,
				", name='",
				this.name,
				'\'',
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
