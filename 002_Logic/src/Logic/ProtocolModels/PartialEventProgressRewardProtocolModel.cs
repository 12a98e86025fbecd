/*
 * Reports an event progress reward as a partial response: the score, the event id and the prize,
 * under protobuf-net tags 20 to 22.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(29), ProtoContract, Serializable]
	public sealed class PartialEventProgressRewardProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "score", false, false, false, false), ProtoMember(20)]
		public int score;

		[DataModelProperty(21, "eid", false, false, false, false), ProtoMember(21)]
		public int eventId;

		/// <summary>
		/// Written as a nested sub-message. A null reward is left out of the stream and prints as
		/// empty text.
		/// </summary>
		[DataModelProperty(22, "reward", false, false, false, false), ProtoMember(22)]
		public ScriptPrizeProtocolModel reward;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"PartialEventProgressRewardProtocolModel{score=",
				score,
				", eventId=",
				eventId,
				", reward=",
				reward,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
