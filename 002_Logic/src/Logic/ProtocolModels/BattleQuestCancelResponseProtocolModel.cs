/*
 * Quest cancel response reporting the quest id under key "qid"; as a plain int it reads as zero
 * when the field is absent from a message.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestCancelResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "qid")]
		public int questId;
		
		public BattleQuestCancelResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestCancelResponseProtocolModel{" +
				"questId=" + questId +
				'}';
		}
	}
}
