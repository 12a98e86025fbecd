/*
 * Sends a new hero description as an optional string under the key "desc". ToString wraps it in
 * single quotes, so a null and an empty description both print as description=''.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(Name = "UpdateHeroChgDscRequestProtocolModel")]
	[ProtoContract]
	public sealed class UpdateHeroChgDscRequestProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "desc", IsOptional = true)]
		public string description;
	
		public UpdateHeroChgDscRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroChgDscRequestProtocolModel")
				.Append("{")
				.Append("description='").Append(description).Append('\'')
				.Append("}")
				.ToString();
		}
	}
}
