/*
 * Asks for an account exchange, with an optional int amount named reals.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Обменять аккаунты
	/// 
	/// </summary>
	[DataModel(Name = "UpdateHeroExchangeRequestProtocolModel")]
	[ProtoContract]
	public sealed class UpdateHeroExchangeRequestProtocolModel : AbstractData
	{
		
		/// <summary>
		/// Nullable, so the request can omit the amount entirely, and protobuf-net writes nothing
		/// for null.
		/// </summary>
		[DataModelProperty(Order = 1, Name = "reals", IsOptional = true, DefaultValue = "0")]
		[ProtoMember(1)]
		public int? reals;
	
		public UpdateHeroExchangeRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroExchangeRequestProtocolModel")
				.Append("{")
				.Append("reals=").Append(reals)
				.Append("}")
				.ToString();
		}
	}
}
