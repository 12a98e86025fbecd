/*
 * Answers a program change with the optional master id, shaped like
 * TrainHeroApplyResponseProtocolModel: tag 1, key "masterId" and no default value. A null id
 * prints as an empty value in ToString.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Ответ от сервера
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TrainHeroChangeResponseProtocolModel")]
	public sealed class TrainHeroChangeResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "masterId", IsOptional = true)]
		public int? masterId;
	
		public TrainHeroChangeResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroChangeResponseProtocolModel")
				.Append("{")
				.Append("masterId=").Append(masterId)
				.Append("}")
				.ToString();
		}
	}
}
