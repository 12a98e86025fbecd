/*
 * Request naming one task quest by its int id under tag 1; DataModelProperty gets the extra string
 * argument "0".
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class TaskQuestStartRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false, "0")]
		[ProtoMember(1)]
		public int id;

		public TaskQuestStartRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("TaskQuestStartRequestProtocolModel{id=", this.id, '}');
		}
	}
}
