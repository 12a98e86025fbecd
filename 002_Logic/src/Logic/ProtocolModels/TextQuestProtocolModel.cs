/*
 * Describes a text quest in progress: a nested base quest, an optional reward id, optional start
 * and duration values, and a status. Tags 2 to 4 are not used in this type.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class TextQuestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "quest", false, true, false, false), ProtoMember(1)]
		public QuestBaseProtocolModel quest;

		/// <summary>
		/// These three nullable ints stay null when they are not sent and print as empty text.
		/// </summary>
		[DataModelProperty(5, "qrw", true, false, false, false), ProtoMember(5)]
		public int?rewardId;

		[DataModelProperty(6, "wst", true, false, false, false), ProtoMember(6)]
		public int?started;

		[DataModelProperty(7, "dr", true, false, false, false), ProtoMember(7)]
		public int?duration;

		[DataModelProperty(8, "st", false, false, false, false), ProtoMember(8)]
		public int status;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"TextQuestProtocolModel{quest=",
				quest,
				", rewardId=",
				rewardId,
				", started=",
				started,
				", duration=",
				duration,
				", status=",
				status,
				'}'
			};
			return string.Concat(args);
		}
	}
}
