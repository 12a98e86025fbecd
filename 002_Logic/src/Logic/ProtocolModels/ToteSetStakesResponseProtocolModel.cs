/*
 * Replies to a stake request. The first two fields match ToteSetStakesRequestProtocolModel in key
 * and tag. The status field adds tag 3, a ToteStatusProtocolModel with sum and jackpot.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Положить ставки. Ответ.
	/// 
	/// </summary>
	[DataModel(Name = "ToteSetStakesResponseProtocolModel")]
	[ProtoContract]
	public sealed class ToteSetStakesResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		public int id;
		
		[DataModelProperty(Order = 2, Name = "stk")]
		[ProtoMember(2)]
		public List<ToteStakeProtocolModel> stakes;
		
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "sts")]
		public ToteStatusProtocolModel status;
	
		public ToteSetStakesResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			// The nested status prints through its own ToString, while stakes shows only the List
			// type name.
			return new StringBuilder()
				.Append("ToteSetStakesResponseProtocolModel")
				.Append("{")
				.Append("id=").Append(id)
				.Append(", stakes=").Append(stakes)
				.Append(", status=").Append(status)
				.Append("}")
				.ToString();
		}
	}
}
