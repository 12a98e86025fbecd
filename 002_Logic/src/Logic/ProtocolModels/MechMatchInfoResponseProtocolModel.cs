/*
 * Response that gives a battle id, a start time as a long and an optional list of teams, at
 * protobuf-net tags 1 to 3.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechMatchInfoResponseProtocolModel : AbstractData
	{
		public MechMatchInfoResponseProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int battleId;

		[ProtoMember(2)]
		[DataModelProperty(2, "st", false, false, false, false)]
		public long startTime;

		/// <summary>
		/// Each element is a MechMatchTeamProtocolModel; ToString prints the list's type name
		/// rather than its teams.
		/// </summary>
		[DataModelProperty(3, "teams", true, false, false, false)]
		[ProtoMember(3)]
		public List<MechMatchTeamProtocolModel> teams;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechMatchInfoResponseProtocolModel{battleId=",
				this.battleId,
				", startTime=",
				this.startTime,
				", teams=",
				this.teams,
				'}'
			});
		}
	}
}
