/*
 * Request that carries a type string and a team number. The type's DataModelProperty passes
 * "chaos" as an extra argument, as do the enqueue, info and team-status requests.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechMatchDequeueRequestProtocolModel : AbstractData
	{
		public MechMatchDequeueRequestProtocolModel()
		{
		}

		[DataModelProperty(1, "type", false, false, false, false, "chaos")]
		[ProtoMember(1)]
		public string type;

		[ProtoMember(2)]
		[DataModelProperty(2, "team", false, false, false, false)]
		public int team;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechMatchDequeueRequestProtocolModel{type='",
				this.type,
				'\'',
				", team=",
				this.team,
				'}'
			});
		}
	}
}
