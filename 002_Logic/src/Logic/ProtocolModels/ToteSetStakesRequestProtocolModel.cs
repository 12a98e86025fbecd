/*
 * Places stakes on one tote: id picks the tote, and stakes lists each bet as a
 * ToteStakeProtocolModel with hero, event and value.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Сделать ставку.
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "ToteSetStakesRequestProtocolModel")]
	public sealed class ToteSetStakesRequestProtocolModel : AbstractData
	{
		
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		[ProtoMember(1)]
		public int id;
		
		/// <summary>
		/// Null until the caller assigns a list, because the constructor creates none.
		/// </summary>
		[DataModelProperty(Order = 2, Name = "stk")]
		[ProtoMember(2)]
		public List<ToteStakeProtocolModel> stakes;
	
		public ToteSetStakesRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteSetStakesRequestProtocolModel")
				.Append("{")
				.Append("id=").Append(id)
				.Append(", stakes=").Append(stakes)
				.Append("}")
				.ToString();
		}
	}
}
