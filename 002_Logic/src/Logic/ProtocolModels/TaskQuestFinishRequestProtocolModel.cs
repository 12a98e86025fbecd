/*
 * Request naming one task quest by its int id under tag 1; DataModelProperty receives an extra
 * string argument, "0".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class TaskQuestFinishRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false, "0")]
		public int id;
		public override string ToString()
		{
			return string.Concat("TaskQuestFinishRequestProtocolModel{id=", this.id, '}');
		}
	}
}
