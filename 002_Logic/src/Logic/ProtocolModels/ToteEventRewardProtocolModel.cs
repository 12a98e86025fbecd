/*
 * Pairs an event id with a reward amount. It is the element type of
 * ToteRewardProtocolModel.eventRewards, so a reward result can list one amount per event.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Модель награды за событие.
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "ToteEventRewardProtocolModel")]
	public sealed class ToteEventRewardProtocolModel : AbstractData
	{
		
		/// <summary>
		/// Here the event id is an int, while ToteStakeProtocolModel stores its event id as an
		/// sbyte, which holds only -128 to 127.
		/// </summary>
		[DataModelProperty(Order = 1, Name = "e", DefaultValue = "0")]
		[ProtoMember(1)]
		public int eventId;
		
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "r", DefaultValue = "0")]
		public int reward;
	
		public ToteEventRewardProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteEventRewardProtocolModel")
				.Append("{")
				.Append("eventId=").Append(eventId)
				.Append(", reward=").Append(reward)
				.Append("}")
				.ToString();
		}
	}
}
