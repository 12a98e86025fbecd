/*
 * Delivers the result of one tote. It carries the same info, stakes and status parts as
 * ToteInfoResponseProtocolModel, then reward text, a 64-bit events value, the jackpot medalist ids
 * and the participant rows. A full decode walks nested ToteStaticInfo, ToteStake, ToteStatus,
 * ToteParticipant and ToteBattle models.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Информация о результате КОНКРЕТНОЙ схватки.
	/// 
	/// </summary>
	[DataModel(Name = "ToteResultResponseProtocolModel")]
	[ProtoContract]
	public sealed class ToteResultResponseProtocolModel : AbstractData
	{
		
		[DataModelProperty(Order = 1, Name = "inf")]
		[ProtoMember(1)]
		public ToteStaticInfoProtocolModel info;
		
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "stk")]
		public List<ToteStakeProtocolModel> stakes;
		
		[DataModelProperty(Order = 3, Name = "sts")]
		[ProtoMember(3)]
		public ToteStatusProtocolModel status;
		
		/// <summary>
		/// Held as text rather than as a ToteRewardProtocolModel; this class does not parse it.
		/// </summary>
		[DataModelProperty(Order = 4, Name = "re")]
		[ProtoMember(4)]
		public string rewardData;
		
		[ProtoMember(5)]
		[DataModelProperty(Order = 5, Name = "fe", DefaultValue = "0")]
		public long fireEvents;
		
		[DataModelProperty(Order = 6, Name = "jm")]
		[ProtoMember(6)]
		public List<int> jackpotMedalists;
		
		[DataModelProperty(Order = 7, Name = "pc")]
		[ProtoMember(7)]
		public List<ToteParticipantProtocolModel> participants;
	
		public ToteResultResponseProtocolModel()
		{
		}
		
		/// <summary>
		/// Only rewardData is wrapped in quotes. The three lists print their List type name, and
		/// any null member prints as nothing after its label.
		/// </summary>
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteResultResponseProtocolModel")
				.Append("{")
				.Append("info=").Append(info)
				.Append(", stakes=").Append(stakes)
				.Append(", status=").Append(status)
				.Append(", rewardData='").Append(rewardData).Append('\'')
				.Append(", fireEvents=").Append(fireEvents)
				.Append(", jackpotMedalists=").Append(jackpotMedalists)
				.Append(", participants=").Append(participants)
				.Append("}")
				.ToString();
		}
	}
}
