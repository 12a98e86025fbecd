/*
 * Reports the status of one tote: the tote id in field 1 and a ToteStatusProtocolModel in field 2.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// тотализатор. Ответ статуса процесса на конкретном тотализаторе идет сюда.
	/// 
	/// </summary>
	[DataModel(Name = "ToteStatusResponseProtocolModel")]
	[ProtoContract]
	public sealed class ToteStatusResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "id", DefaultValue = "0")]
		public int id;
		
		[DataModelProperty(Order = 2, Name = "sts")]
		[ProtoMember(2)]
		public ToteStatusProtocolModel status;
	
		public ToteStatusResponseProtocolModel()
		{
		}
		
		/// <summary>
		/// The nested status prints through its own override. For example, the output is
		/// ToteStatusResponseProtocolModel{id=5, status=ToteStatusProtocolModel{sum=100,
		/// jackpot=20}}, and a null status prints as "status=" with nothing after it.
		/// </summary>
		public override string ToString()
		{
			return new StringBuilder()
				.Append("ToteStatusResponseProtocolModel")
				.Append("{")
				.Append("id=").Append(id)
				.Append(", status=").Append(status)
				.Append("}")
				.ToString();
		}
	}
}
