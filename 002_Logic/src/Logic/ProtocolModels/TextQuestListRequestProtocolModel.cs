/*
 * Carries the one optional flag a client sends when it asks for the backstory text quest list. The
 * flag travels as protobuf field 1 under the DataModel key "force".
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Текстовки предыстории. Запрос
	/// 
	/// Request:
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TextQuestListRequestProtocolModel")]
	public sealed class TextQuestListRequestProtocolModel : AbstractData
	{
		
		/// <summary>
		/// Nullable, so null means the flag was not set, and protobuf-net writes nothing for it.
		/// </summary>
		[DataModelProperty(Order = 1, Name = "force", IsOptional = true, DefaultValue = "false")]
		[ProtoMember(1)]
		public bool? force;
	
		public TextQuestListRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TextQuestListRequestProtocolModel")
				.Append("{")
				.Append("force=").Append(force)
				.Append("}")
				.ToString();
		}
	}
}
