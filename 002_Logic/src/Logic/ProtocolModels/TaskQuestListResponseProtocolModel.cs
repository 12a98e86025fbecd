/*
 * Base response listing task quests under tag 1. ProtoInclude registers
 * TaskQuestFinishResponseProtocolModel as a subtype, which protobuf-net writes as a nested message
 * under field 1002.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// 1002 must stay clear of the base member tags and must not change, or a reader cannot
	/// recognise the subtype.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(1002, typeof(TaskQuestFinishResponseProtocolModel))]
	[DataModel]
	public class TaskQuestListResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "list", true, false, false, false)]
		public List<TaskQuestProtocolModel> quests;

		public TaskQuestListResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("TaskQuestListResponseProtocolModel{quests=", this.quests, '}');
		}
	}
}
