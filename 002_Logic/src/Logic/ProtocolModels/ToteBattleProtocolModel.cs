/*
 * Records one battle of a tote participant: the battle and opponent ids, two flags for the
 * participant's side and outcome, and a 64-bit events value. Instances are gathered in the battles
 * list of ToteParticipantProtocolModel.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Модель одного боя участника.
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "ToteBattleProtocolModel")]
	public sealed class ToteBattleProtocolModel : AbstractData
	{
		
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		[ProtoMember(1)]
		public int battleId;
		
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "op", DefaultValue = "0")]
		public int opponentId;
		
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "at", DefaultValue = "false")]
		public bool attacker;
		
		[ProtoMember(4)]
		[DataModelProperty(Order = 4, Name = "wn", DefaultValue = "false")]
		public bool winner;
		
		/// <summary>
		/// Typed long, unlike the int ids, so it holds 64 bits. ToteParticipantProtocolModel and
		/// ToteStaticInfoProtocolModel also carry long events values.
		/// </summary>
		[ProtoMember(5)]
		[DataModelProperty(Order = 5, Name = "ev", DefaultValue = "0")]
		public long events;
	
		public ToteBattleProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteBattleProtocolModel")
				.Append("{")
				.Append("battleId=").Append(battleId)
				.Append(", opponentId=").Append(opponentId)
				.Append(", attacker=").Append(attacker)
				.Append(", winner=").Append(winner)
				.Append(", events=").Append(events)
				.Append("}")
				.ToString();
		}
	}
}
