/*
 * Reports event score state as a partial response: the score, the event id, a range name, progress
 * against its maximum, the next reward and a rank. The plain ints read as 0 when they are not
 * sent, while nextReward and rank can stay null.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(26), ProtoContract, Serializable]
	public sealed class PartialEventScoresProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "score", false, false, false, false), ProtoMember(20)]
		public int score;

		[DataModelProperty(21, "eid", false, false, false, false), ProtoMember(21)]
		public int eventId;

		[DataModelProperty(22, "range", false, false, false, false), ProtoMember(22)]
		public string eventRange;

		[DataModelProperty(23, "prg", false, false, false, false), ProtoMember(23)]
		public int progress;

		[DataModelProperty(24, "prgmax", false, false, false, false), ProtoMember(24)]
		public int progressMax;

		[DataModelProperty(25, "nxtrwrd", true, false, false, false), ProtoMember(25)]
		public ScriptPrizeProtocolModel nextReward;

		/// <summary>
		/// Nullable, so a missing rank stays null rather than becoming 0. With no value, Concat
		/// prints rank= with nothing after it.
		/// </summary>
		[DataModelProperty(26, "rank", true, false, false, false), ProtoMember(26)]
		public int?rank;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"PartialEventScoresProtocolModel{score=",
				score,
				", eventId=",
				eventId,
				", eventRange='",
				eventRange,
				'\'',
				", progress=",
				progress,
				", progressMax=",
				progressMax,
				", nextReward=",
				nextReward,
				", rank=",
				rank,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
