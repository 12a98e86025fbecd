/*
 * Holds two integer figures for a tote, sum and jackpot. It is nested as the status part of the
 * info, result, set-stakes and status responses.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Модель статуса.
	/// 
	/// </summary>
	[DataModel(Name = "ToteStatusProtocolModel")]
	[ProtoContract]
	public sealed class ToteStatusProtocolModel : AbstractData
	{
		
		/// <summary>
		/// Both fields are int, so each tops out at 2,147,483,647.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "sm", DefaultValue = "0")]
		public int sum;
		
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "jp", DefaultValue = "0")]
		public int jackpot;
	
		public ToteStatusProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteStatusProtocolModel")
				.Append("{")
				.Append("sum=").Append(sum)
				.Append(", jackpot=").Append(jackpot)
				.Append("}")
				.ToString();
		}
	}
}
