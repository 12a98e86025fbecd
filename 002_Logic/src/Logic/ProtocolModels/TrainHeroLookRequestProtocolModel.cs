/*
 * Asks to view a training program for an optional master id. A null id leaves protobuf field 1
 * unwritten, and the field shares the key "master" with the other training requests.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Посмотреть программу
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TrainHeroLookRequestProtocolModel")]
	public sealed class TrainHeroLookRequestProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "master", IsOptional = true, DefaultValue = "0")]
		public int? masterId;
	
		public TrainHeroLookRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroLookRequestProtocolModel")
				.Append("{")
				.Append("masterId=").Append(masterId)
				.Append("}")
				.ToString();
		}
	}
}
