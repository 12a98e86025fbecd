/*
 * Response to starting a task quest: the quest message plus two nullable booleans, textQuests and
 * battleQuests, under tags 1, 5 and 6.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class TaskQuestStartResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// This is the only member here whose second DataModelProperty flag is true. The tags jump
		/// from 1 to 5, and every number must stay fixed for the wire format.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "quest", false, true, false, false)]
		public TaskQuestProtocolModel quest;
		[ProtoMember(5)]
		[DataModelProperty(5, "tq", true, false, false, false)]
		public bool? textQuests;

		[ProtoMember(6)]
		[DataModelProperty(6, "bq", true, false, false, false)]
		public bool? battleQuests;
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"TaskQuestStartResponseProtocolModel{quest=",
				this.quest,
				", textQuests=",
				this.textQuests,
				", battleQuests=",
				this.battleQuests,
				'}'
			});
		}
	}
}
