/*
 * Asks to refresh the training program for an optional master id, in the same shape as the apply,
 * change and look requests.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Запрос на обновление программы
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TrainHeroRefreshRequestProtocolModel")]
	public sealed class TrainHeroRefreshRequestProtocolModel : AbstractData
	{
		
		/// <summary>
		/// Null means no id was given, and protobuf-net writes nothing for a null nullable field.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "master", IsOptional = true, DefaultValue = "0")]
		public int? masterId;
	
		public TrainHeroRefreshRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroRefreshRequestProtocolModel")
				.Append("{")
				.Append("masterId=").Append(masterId)
				.Append("}")
				.ToString();
		}
	}
}
