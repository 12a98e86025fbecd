/*
 * Quest bet response returning the quest model plus question, answer and result integers, each
 * under its own protobuf tag and short key.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestBetResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// A null quest prints as an empty value in ToString, while the int fields always print a
		/// number, zero when unset.
		/// </summary>
		[ProtoMember(1), DataModelProperty(1, "quest", false, true)]
		public BattleQuestProtocolModel quest;

		[ProtoMember(2), DataModelProperty(2, "que")]
		public int questionId;

		[ProtoMember(3), DataModelProperty(3, "ans")]
		public int answerId;

		[ProtoMember(4), DataModelProperty(4, "rs")]
		public int result;
		
		public BattleQuestBetResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestBetResponseProtocolModel{" +
				"quest=" + quest +
				", questionId=" + questionId +
				", answerId=" + answerId +
				", result=" + result +
				'}';
		}
	}
}
