/*
 * Asks to apply a training program to the selected hero, naming the master by an optional id.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Запрос на применение программы тренировки к выбранному персонажу
	/// 
	/// </summary>
	[DataModel(Name = "TrainHeroApplyRequestProtocolModel")]
	[ProtoContract]
	public sealed class TrainHeroApplyRequestProtocolModel : AbstractData
	{
		
		/// <summary>
		/// The DataModel key here is "master", while the response model uses "masterId". Null means
		/// no id was supplied, and protobuf-net leaves the field off.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "master", IsOptional = true, DefaultValue = "0")]
		public int? masterId;
	
		public TrainHeroApplyRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroApplyRequestProtocolModel")
				.Append("{")
				.Append("masterId=").Append(masterId)
				.Append("}")
				.ToString();
		}
	}
}
