/*
 * Sends one optional integer flag in protobuf field 1. A null flag is left off the wire and prints
 * as "flag=" in ToString.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel(Name = "UpdateHeroCnvRequestProtocolModel")]
	public sealed class UpdateHeroCnvRequestProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "flag", IsOptional = true, DefaultValue = "0")]
		public int? flag;
	
		public UpdateHeroCnvRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroCnvRequestProtocolModel")
				.Append("{")
				.Append("flag=").Append(flag)
				.Append("}")
				.ToString();
		}
	}
}
