/*
 * Quest list response holding the quest models, a quest count, current and next times, and the
 * next quest class, all under short keys.
 */
using System.Collections.Generic;
using ProtoBuf;

using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class BattleQuestListResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// May be null; ToString prints the list's type name rather than its items, because
		/// List&lt;T&gt; does not override ToString.
		/// </summary>
		[ProtoMember(1), DataModelProperty(1, "q")]
		public List<BattleQuestProtocolModel> quests;
		
		[ProtoMember(2), DataModelProperty(2, "qc")]
		public int questCount;
		
		[ProtoMember(3), DataModelProperty(3, "tm")]
		public int curTime;
		
		[ProtoMember(4), DataModelProperty(4, "nt")]
		public int nextTime;
		
		[ProtoMember(5), DataModelProperty(5, "c")]
		public int nextQuestClass;
		
		public BattleQuestListResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "BattleQuestListResponseProtocolModel{" +
				"quests=" + quests +
				", questCount=" + questCount +
				", curTime=" + curTime +
				", nextTime=" + nextTime +
				", nextQuestClass=" + nextQuestClass +
				'}';
		}
	}
}
