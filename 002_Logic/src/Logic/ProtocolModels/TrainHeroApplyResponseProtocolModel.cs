/*
 * Returns the optional master id after a training program is applied. The field shares protobuf
 * tag 1 with the request, but its DataModel key is "masterId" and it declares no DefaultValue.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Ответ от сервера
	/// 
	/// </summary>
	[DataModel(Name = "TrainHeroApplyResponseProtocolModel")]
	[ProtoContract]
	public sealed class TrainHeroApplyResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "masterId", IsOptional = true)]
		public int? masterId;
	
		public TrainHeroApplyResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroApplyResponseProtocolModel")
				.Append("{")
				.Append("masterId=").Append(masterId)
				.Append("}")
				.ToString();
		}
	}
}
