/*
 * Text-quest cancel response made only of nullable work fields: start, length, type, quest id and
 * quest time, under tags 1 to 5. Any null field is left out of the stream, so a reader can tell an
 * unset value from zero.
 */
using Logic.ProtocolModels;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class TextQuestCancelResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "ws", true, false, false, false)]
		[ProtoMember(1)]
		public int? workStart;

		[DataModelProperty(2, "wl", true, false, false, false)]
		[ProtoMember(2)]
		public int? workLength;

		[DataModelProperty(3, "wt", true, false, false, false)]
		[ProtoMember(3)]
		public sbyte? workType;

		[DataModelProperty(4, "wq", true, false, false, false)]
		[ProtoMember(4)]
		public int? workQuestId;

		[DataModelProperty(5, "wqt", true, false, false, false)]
		[ProtoMember(5)]
		public int? workQuestTime;

		public TextQuestCancelResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			// Null fields print as nothing, e.g. with only workType 2 set: {workStart=,
			// workLength=, workType=2, workQuestId=, workQuestTime=}.
			return string.Concat(new object[] { "TextQuestCancelResponseProtocolModel{workStart=", this.workStart, ", workLength=", this.workLength, ", workType=", this.workType, ", workQuestId=", this.workQuestId, ", workQuestTime=", this.workQuestTime, '}' });
		}
	}
}
