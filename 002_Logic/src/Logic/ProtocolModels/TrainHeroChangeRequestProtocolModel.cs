/*
 * Asks to change the training program. It uses the same optional master field, key "master" and
 * declared default "0" as the apply, look and refresh requests.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Запрос на смену программы
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TrainHeroChangeRequestProtocolModel")]
	public sealed class TrainHeroChangeRequestProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "master", IsOptional = true, DefaultValue = "0")]
		public int? masterId;
	
		public TrainHeroChangeRequestProtocolModel()
		{
		}
		
		/// <summary>
		/// A null masterId prints as "masterId=" with nothing after it.
		/// </summary>
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroChangeRequestProtocolModel")
				.Append("{")
				.Append("masterId=").Append(masterId)
				.Append("}")
				.ToString();
		}
	}
}
