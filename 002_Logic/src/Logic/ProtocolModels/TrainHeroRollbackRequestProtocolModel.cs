/*
 * Asks to roll back a number of levels, given as an optional count.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Запрос на откат несколько уровней
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TrainHeroRollbackRequestProtocolModel")]
	public sealed class TrainHeroRollbackRequestProtocolModel : AbstractData
	{
		
		/// <summary>
		/// Among the training requests, this is the only field whose declared default is "1"
		/// instead of "0". A null count is not written to the protobuf stream.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "ups", IsOptional = true, DefaultValue = "1")]
		public int? levelUpsCount;
	
		public TrainHeroRollbackRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroRollbackRequestProtocolModel")
				.Append("{")
				.Append("levelUpsCount=").Append(levelUpsCount)
				.Append("}")
				.ToString();
		}
	}
}
