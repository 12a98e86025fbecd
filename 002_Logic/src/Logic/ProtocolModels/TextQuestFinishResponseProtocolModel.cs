/*
 * Text-quest finish response returning the quest id under tag 1.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class TextQuestFinishResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// A questId of 0 is the int default, which protobuf-net does not write.
		/// </summary>
		[DataModelProperty(1, "qid", false, false, false, false)]
		[ProtoMember(1)]
		public int questId;

		public TextQuestFinishResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("TextQuestFinishResponseProtocolModel{questId=", this.questId, '}');
		}
	}
}
