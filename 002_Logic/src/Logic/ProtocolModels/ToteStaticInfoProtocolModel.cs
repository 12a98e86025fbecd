/*
 * Carries the fixed description of one tote: its id, battle time, the hero ids taking part,
 * winnerPrizeId, currency, a 64-bit events value, minStake, maxSteps, a news text, and prevId,
 * nextId and chainId. It is the info part of ToteInfoResponseProtocolModel and
 * ToteResultResponseProtocolModel.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Статическая информация.
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "ToteStaticInfoProtocolModel")]
	public sealed class ToteStaticInfoProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		public int id;
		
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "bt", DefaultValue = "0")]
		public int battleTime;
		
		/// <summary>
		/// Hero ids, sent as a repeated int field. The constructor leaves the list null.
		/// </summary>
		[DataModelProperty(Order = 3, Name = "hr")]
		[ProtoMember(3)]
		public List<int> heroes;
		
		[ProtoMember(4)]
		[DataModelProperty(Order = 4, Name = "pr", DefaultValue = "0")]
		public int winnerPrizeId;
		
		[ProtoMember(5)]
		[DataModelProperty(Order = 5, Name = "cr", DefaultValue = "0")]
		public int currency;
		
		[ProtoMember(6)]
		[DataModelProperty(Order = 6, Name = "ev", DefaultValue = "0")]
		public long events;
		
		[DataModelProperty(Order = 7, Name = "mns", DefaultValue = "0")]
		[ProtoMember(7)]
		public int minStake;
		
		[ProtoMember(8)]
		[DataModelProperty(Order = 8, Name = "mxs", DefaultValue = "0")]
		public int maxSteps;
		
		/// <summary>
		/// Protobuf tag numbers run 1 through 8 and then 10 through 13. A decoder matches fields by
		/// these numbers, so a new field should take a number not already listed here instead of
		/// renumbering existing fields.
		/// </summary>
		[ProtoMember(10)]
		[DataModelProperty(Order = 10, Name = "hn")]
		public string hotNews;
		
		[DataModelProperty(Order = 11, Name = "pi")]
		[ProtoMember(11)]
		public int prevId;
		
		[DataModelProperty(Order = 12, Name = "ni")]
		[ProtoMember(12)]
		public int nextId;
		
		[ProtoMember(13)]
		[DataModelProperty(Order = 13, Name = "ci")]
		public int chainId;
	
		public ToteStaticInfoProtocolModel()
		{
		}
		
		/// <summary>
		/// Only hotNews is quoted in the output. heroes prints the List type name, not the ids.
		/// </summary>
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteStaticInfoProtocolModel")
				.Append("{")
				.Append("id=").Append(id)
				.Append(", battleTime=").Append(battleTime)
				.Append(", heroes=").Append(heroes)
				.Append(", winnerPrizeId=").Append(winnerPrizeId)
				.Append(", currency=").Append(currency)
				.Append(", events=").Append(events)
				.Append(", minStake=").Append(minStake)
				.Append(", maxSteps=").Append(maxSteps)
				.Append(", hotNews='").Append(hotNews).Append('\'')
				.Append(", prevId=").Append(prevId)
				.Append(", nextId=").Append(nextId)
				.Append(", chainId=").Append(chainId)
				.Append("}")
				.ToString();
		}
	}
}
