/*
 * Request to finish a text quest, naming it by an int id under tag 1, with the extra
 * DataModelProperty argument "0".
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class TextQuestFinishRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false, "0")]
		[ProtoMember(1)]
		public int id;

		public TextQuestFinishRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			// Id 9 prints TextQuestFinishRequestProtocolModel{id=9}.
			return string.Concat("TextQuestFinishRequestProtocolModel{id=", this.id, '}');
		}
	}
}
