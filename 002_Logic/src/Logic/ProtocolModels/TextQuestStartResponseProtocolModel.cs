/*
 * Reply to a text quest start request, carrying one quest id under protobuf field 1 and DataModel
 * key "qid". The class has no other state, and no behaviour beyond the ToString log format.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Текстовки предыстории. Запуск. Ответ
	/// 
	/// Response:
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TextQuestStartResponseProtocolModel")]
	public sealed class TextQuestStartResponseProtocolModel : AbstractData
	{
		
		[DataModelProperty(Order = 1, Name = "qid")]
		[ProtoMember(1)]
		public int questId;
	
		public TextQuestStartResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TextQuestStartResponseProtocolModel")
				.Append("{")
				.Append("questId=").Append(questId)
				.Append("}")
				.ToString();
		}
	}
}
