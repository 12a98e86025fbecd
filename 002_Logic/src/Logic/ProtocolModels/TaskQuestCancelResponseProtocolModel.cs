/*
 * Task-quest cancel response: the quest id and an integer nextRefreshTime, sent under tags 1 and
 * 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class TaskQuestCancelResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "qid", false, false, false, false)]
		public int questId;
		[DataModelProperty(2, "next", false, false, false, false)]
		[ProtoMember(2)]
		public int nextRefreshTime;
		public override string ToString()
		{
			// Example: quest 4 with refresh time 60 renders as
			// TaskQuestCancelResponseProtocolModel{questId=4, nextRefreshTime=60}.
			return string.Concat(new object[]
			{
				"TaskQuestCancelResponseProtocolModel{questId=",
				this.questId,
				", nextRefreshTime=",
				this.nextRefreshTime,
				'}'
			});
		}
	}
}
