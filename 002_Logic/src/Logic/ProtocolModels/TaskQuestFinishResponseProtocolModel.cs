/*
 * Extends TaskQuestListResponseProtocolModel with a quest id and a ScriptPrizeProtocolModel
 * reward, so one message carries the inherited quests list plus these two fields.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel(2)]
	public sealed class TaskQuestFinishResponseProtocolModel : TaskQuestListResponseProtocolModel
	{
		[ProtoMember(10)]
		[DataModelProperty(10, "qid", false, false, false, false)]
		public int questId;

		[ProtoMember(11)]
		[DataModelProperty(11, "rwd", true, false, false, false)]
		public ScriptPrizeProtocolModel reward;

		public TaskQuestFinishResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// The subclass fields come first, followed by a space and the base text, e.g.
			// TaskQuestFinishResponseProtocolModel{questId=3, reward=}
			// TaskQuestListResponseProtocolModel{quests=...}.
			return "TaskQuestFinishResponseProtocolModel{questId=" + this.questId + ", reward=" + this.reward + "} " + base.ToString();
		}
	}
}
