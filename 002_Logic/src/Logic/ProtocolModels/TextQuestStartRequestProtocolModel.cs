/*
 * Asks to start one backstory text quest, naming it by the integer id in protobuf field 1.
 * ToString renders it as TextQuestStartRequestProtocolModel{id=N} for logs.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Текстовки предыстории. Запуск
	/// 
	/// Request:
	/// 
	/// </summary>
	[DataModel(Name = "TextQuestStartRequestProtocolModel")]
	[ProtoContract]
	public sealed class TextQuestStartRequestProtocolModel : AbstractData
	{
		
		/// <summary>
		/// A plain int, so an id that is never set reads as 0.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		public int id;
	
		public TextQuestStartRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TextQuestStartRequestProtocolModel")
				.Append("{")
				.Append("id=").Append(id)
				.Append("}")
				.ToString();
		}
	}
}
