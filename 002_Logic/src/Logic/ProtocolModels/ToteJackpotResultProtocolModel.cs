/*
 * Reports the jackpot outcome for one tote as the tote id and a single boolean.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Модель результата jackpot розыгрыша (очередной тотализатор)
	/// 
	/// </summary>
	[DataModel(Name = "ToteJackpotResultProtocolModel")]
	[ProtoContract]
	public sealed class ToteJackpotResultProtocolModel : AbstractData
	{
		
		[DataModelProperty(Order = 1, Name = "id")]
		[ProtoMember(1)]
		public int toteId;
		
		/// <summary>
		/// A plain bool, so it reads as false when the message does not carry it. ToString prints
		/// it as True or False, the .NET bool text.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "g")]
		public bool give;
	
		public ToteJackpotResultProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteJackpotResultProtocolModel")
				.Append("{")
				.Append("toteId=").Append(toteId)
				.Append(", give=").Append(give)
				.Append("}")
				.ToString();
		}
	}
}
