/*
 * Quest start response bundling the battle data, question and answer ids, and the quest view data
 * that also carries friend and enemy lists.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class BattleQuestStartResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "battleData", false, true)]
		public BattleDataProtocolModel battleData;

		[ProtoMember(2), DataModelProperty(2, "que")]
		public int questionId;

		[ProtoMember(3), DataModelProperty(3, "ans")]
		public int answerId;

		/// <summary>
		/// Unlike battleData, this reference field uses the two-argument attribute form; both print
		/// through their own ToString, or as empty values when null.
		/// </summary>
		[ProtoMember(4), DataModelProperty(4, "qst")]
		public BattleQuestViewDataProtocolModel questViewData;
		
		public BattleQuestStartResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestStartResponseProtocolModel{" +
				"battleData=" + battleData +
				", questionId=" + questionId +
				", answerId=" + answerId +
				", questViewData=" + questViewData +
				'}';
		}
	}
}
