/*
 * Holds the outcome of a player's stakes as two integer amounts, one for stakes and one for the
 * jackpot. It adds a per-event breakdown built from ToteEventRewardProtocolModel entries.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Результат ставок.
	/// 
	/// </summary>
	[DataModel(Name = "ToteRewardProtocolModel")]
	[ProtoContract]
	public sealed class ToteRewardProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "s")]
		public int stakesReward;
		
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "j")]
		public int jackpotReward;
		
		/// <summary>
		/// None of the three fields declares a DefaultValue. The list stays null unless it is
		/// assigned or decoded.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "e")]
		public List<ToteEventRewardProtocolModel> eventRewards;
	
		public ToteRewardProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteRewardProtocolModel")
				.Append("{")
				.Append("stakesReward=").Append(stakesReward)
				.Append(", jackpotReward=").Append(jackpotReward)
				.Append(", eventRewards=").Append(eventRewards)
				.Append("}")
				.ToString();
		}
	}
}
