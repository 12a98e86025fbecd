/*
 * Base mech command: an optional member id, a command type, an optional action id and a target
 * array. protobuf-net writes MechActionProtocolModel's extra fields under include tag 1001, so
 * both types share this message.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoInclude(1001, typeof(MechActionProtocolModel))]
	[DataModel]
	[ProtoContract]
	public class MechCommandProtocolModel : AbstractData
	{
		public MechCommandProtocolModel()
		{
		}

		[DataModelProperty(1, "memberId", true, false, false, false)]
		[ProtoMember(1)]
		public int? memberId;

		[DataModelProperty(2, "type", false, false, false, false)]
		[ProtoMember(2)]
		public int type;

		[ProtoMember(3)]
		[DataModelProperty(3, "act", true, false, false, false)]
		public int? actionId;

		/// <summary>
		/// In ToString the array prints as its type name, not its values.
		/// </summary>
		[ProtoMember(4)]
		[DataModelProperty(4, "targets", true, false, false, false)]
		public int[] targets;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechCommandProtocolModel{memberId=",
				this.memberId,
				", type=",
				this.type,
				", actionId=",
				this.actionId,
				", targets=",
				this.targets,
				'}'
			});
		}
	}
}
