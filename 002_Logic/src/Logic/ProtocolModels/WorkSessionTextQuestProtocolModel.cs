/*
 * Adds a quest id and a quest time to a work session. protobuf-net reaches this type through the
 * base's ProtoInclude tag 1001, and ToString appends the base text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(1), ProtoContract, Serializable]
	public sealed class WorkSessionTextQuestProtocolModel : WorkSessionProtocolModel
	{
		[DataModelProperty(20, "qid", false, false, false, false), ProtoMember(20)]
		public int questId;

		[DataModelProperty(21, "qtm", false, false, false, false), ProtoMember(21)]
		public int questTime;

		public override string ToString()
		{
			return "WorkSessionTextQuestProtocolModel{questId=" + questId + ", questTime=" + questTime + "} " + base.ToString();
		}
	}
}
