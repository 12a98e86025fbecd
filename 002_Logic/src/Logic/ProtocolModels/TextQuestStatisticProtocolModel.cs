/*
 * Records text quest completion statistics for a hero: the hero and quest ids, the last completion
 * time and a completion count. All four are plain ints under protobuf-net tags 1 to 4.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class TextQuestStatisticProtocolModel : AbstractData
	{
		[DataModelProperty(1, "qhd", false, false, false, false), ProtoMember(1)]
		public int heroId;

		[DataModelProperty(2, "qid", false, false, false, false), ProtoMember(2)]
		public int questId;

		[DataModelProperty(3, "lct", false, false, false, false), ProtoMember(3)]
		public int lastCompleteTime;

		[DataModelProperty(4, "cc", false, false, false, false), ProtoMember(4)]
		public int completeCount;

		public override string ToString()
		{
			// There is no base text, so the result ends at the closing brace.
			object[] args = new object[]
			{
				"TextQuestStatisticProtocolModel{heroId=",
				heroId,
				", questId=",
				questId,
				", lastCompleteTime=",
				lastCompleteTime,
				", completeCount=",
				completeCount,
				'}'
			};
			return string.Concat(args);
		}
	}
}
