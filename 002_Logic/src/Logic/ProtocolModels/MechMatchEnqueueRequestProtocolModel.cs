/*
 * Request that carries a type string and an optional team. Unlike in the dequeue request, team is
 * nullable, and its DataModelProperty has the extra argument "0" beside the "chaos" on type.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechMatchEnqueueRequestProtocolModel : AbstractData
	{
		public MechMatchEnqueueRequestProtocolModel()
		{
		}

		[DataModelProperty(1, "type", false, false, false, false, "chaos")]
		[ProtoMember(1)]
		public string type;

		[ProtoMember(2)]
		[DataModelProperty(2, "team", true, false, false, false, "0")]
		public int? team;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechMatchEnqueueRequestProtocolModel{type='",
				this.type,
				'\'',
				", team=",
				this.team,
				'}'
			});
		}
	}
}
