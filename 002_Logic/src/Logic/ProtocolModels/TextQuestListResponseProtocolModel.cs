/*
 * Holds the server's reply to the text quest list request: the quest entries plus a count and
 * three integer values. Each field is bound to a protobuf field number and to a short DataModel
 * key such as "q" or "tm".
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Текстовки предыстории. Ответ
	/// 
	/// Response:
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TextQuestListResponseProtocolModel")]
	public sealed class TextQuestListResponseProtocolModel : AbstractData
	{
		
		/// <summary>
		/// The constructor leaves this null. A List does not override ToString, so log output shows
		/// the List type name and not the quests.
		/// </summary>
		[DataModelProperty(Order = 1, Name = "q")]
		[ProtoMember(1)]
		public List<TextQuestProtocolModel> quests;
		
		/// <summary>
		/// Sent as a field of its own; this class does not compute it from quests.Count.
		/// </summary>
		[DataModelProperty(Order = 2, Name = "qc")]
		[ProtoMember(2)]
		public int questCount;
		
		[DataModelProperty(Order = 3, Name = "tm")]
		[ProtoMember(3)]
		public int curTime;
		
		[DataModelProperty(Order = 4, Name = "nt")]
		[ProtoMember(4)]
		public int nextTime;
		
		[DataModelProperty(Order = 5, Name = "rgn")]
		[ProtoMember(5)]
		public int nextRegion;
	
		public TextQuestListResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TextQuestListResponseProtocolModel")
				.Append("{")
				.Append("quests=").Append(quests)
				.Append(", questCount=").Append(questCount)
				.Append(", curTime=").Append(curTime)
				.Append(", nextTime=").Append(nextTime)
				.Append(", nextRegion=").Append(nextRegion)
				.Append("}")
				.ToString();
		}
	}
}
