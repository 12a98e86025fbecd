/*
 * Request that carries a type string, a team number and a closed flag. Unlike the team model's
 * closed field, closed here is a plain bool, so it always has a value and reads back as false when
 * the tag is absent.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechMatchTeamStatusRequestProtocolModel : AbstractData
	{
		public MechMatchTeamStatusRequestProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "type", false, false, false, false, "chaos")]
		public string type;

		[ProtoMember(2)]
		[DataModelProperty(2, "team", false, false, false, false)]
		public int team;

		[DataModelProperty(3, "closed", false, false, false, false)]
		[ProtoMember(3)]
		public bool closed;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechMatchTeamStatusRequestProtocolModel{type='",
				this.type,
				'\'',
				", team=",
				this.team,
				", closed=",
				this.closed,
				'}'
			});
		}
	}
}
