/*
 * Describes one task quest: its id and status, progress against a maximum, status and expiry
 * times, an optional end time, a reward and a list of region ids. It derives from AbstractData, so
 * ToString ends with a brace and no base text.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class TaskQuestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "qid", false, false, false, false), ProtoMember(1)]
		public int questId;

		[DataModelProperty(2, "st", false, false, false, false), ProtoMember(2)]
		public int status;

		[DataModelProperty(3, "pr", false, false, false, false), ProtoMember(3)]
		public int progress;

		[DataModelProperty(4, "max", false, false, false, false), ProtoMember(4)]
		public int progressMax;

		[DataModelProperty(5, "tm", false, false, false, false), ProtoMember(5)]
		public int statusTime;

		[DataModelProperty(6, "ex", false, false, false, false), ProtoMember(6)]
		public int expiredTime;

		/// <summary>
		/// Nullable, unlike the other times, so an absent end time stays null rather than reading
		/// as 0.
		/// </summary>
		[DataModelProperty(7, "etm", true, false, false, false), ProtoMember(7)]
		public int?endTime;

		[DataModelProperty(10, "rwd", true, false, false, false), ProtoMember(10)]
		public ScriptPrizeProtocolModel reward;

		/// <summary>
		/// Printed through List.ToString, which shows the type name, not the region ids.
		/// </summary>
		[DataModelProperty(11, "rgns", true, false, false, false), ProtoMember(11)]
		public List<int> regions;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"TaskQuestProtocolModel{questId=",
				questId,
				", status=",
				status,
				", progress=",
				progress,
				", progressMax=",
				progressMax,
				", statusTime=",
				statusTime,
				", expiredTime=",
				expiredTime,
				", endTime=",
				endTime,
				", reward=",
				reward,
				", regions=",
				regions,
				'}'
			};
			return string.Concat(args);
		}
	}
}
