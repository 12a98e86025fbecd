/*
 * Asks for one tote by its integer id, the single protobuf field 1. An id that is never set stays
 * 0, the int default.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Запрос тотализатора клиенту.
	/// 
	/// </summary>
	[DataModel(Name = "ToteRequestProtocolModel")]
	[ProtoContract]
	public sealed class ToteRequestProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		public int id;
	
		public ToteRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteRequestProtocolModel")
				.Append("{")
				.Append("id=").Append(id)
				.Append("}")
				.ToString();
		}
	}
}
