/*
 * Answers a request for one tote with three parts: the static description, the list of stakes and
 * the current status. ToteResultResponseProtocolModel repeats these three fields with the same
 * types, keys "inf", "stk" and "sts", and tag numbers 1 to 3.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Ответ с информацией
	/// 
	/// </summary>
	[DataModel(Name = "ToteInfoResponseProtocolModel")]
	[ProtoContract]
	public sealed class ToteInfoResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "inf")]
		public ToteStaticInfoProtocolModel info;
		
		[DataModelProperty(Order = 2, Name = "stk")]
		[ProtoMember(2)]
		public List<ToteStakeProtocolModel> stakes;
		
		[DataModelProperty(Order = 3, Name = "sts")]
		[ProtoMember(3)]
		public ToteStatusProtocolModel status;
	
		public ToteInfoResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			// Nested info and status print through their own ToString overrides, while stakes
			// prints only its List type name.
			return new StringBuilder()
				.Append("ToteInfoResponseProtocolModel")
				.Append("{")
				.Append("info=").Append(info)
				.Append(", stakes=").Append(stakes)
				.Append(", status=").Append(status)
				.Append("}")
				.ToString();
		}
	}
}
