/*
 * Battle step request holding a signed-byte choice and an optional finish flag, each bound to a
 * protobuf tag and a short key.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class BattleNextStepRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "c")]
		public sbyte choiceId;

		/// <summary>
		/// When null, this prints as an empty value in ToString.
		/// </summary>
		[ProtoMember(2), DataModelProperty(2, "f", true)]
		public bool? forceFinish;

		public BattleNextStepRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "BattleNextStepRequestProtocolModel{" +
				"choiceId=" + choiceId +
				", forceFinish=" + forceFinish +
				'}';
		}
	}
}
