/*
 * One team in a match: a team id, a leader id, an array of member ids and an optional closed flag,
 * at protobuf-net tags 1 to 4 with the DataModelProperty keys id, l, m and b.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechMatchTeamProtocolModel : AbstractData
	{
		public MechMatchTeamProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int teamId;

		[ProtoMember(2)]
		[DataModelProperty(2, "l", false, false, false, false)]
		public int leaderId;

		[ProtoMember(3)]
		[DataModelProperty(3, "m", false, false, false, false)]
		public int[] members;

		/// <summary>
		/// Nullable, so an unset flag stays distinct from false; the attribute's extra argument is
		/// "false".
		/// </summary>
		[ProtoMember(4)]
		[DataModelProperty(4, "b", true, false, false, false, "false")]
		public bool? closed;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechMatchTeamProtocolModel{teamId=",
				this.teamId,
				", leaderId=",
				this.leaderId,
				", members=",
				this.members,
				", closed=",
				this.closed,
				'}'
			});
		}
	}
}
