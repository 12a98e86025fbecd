/*
 * Returns training results as a list of LevelUpProtocolModel entries in protobuf field 1. The
 * constructor leaves the list null, and ToString shows the List type name rather than the entries.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Ответ от сервера. Эмулирует результат уровней.
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TrainHeroGetResponseProtocolModel")]
	public sealed class TrainHeroGetResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "ups")]
		public List<LevelUpProtocolModel> levelUps;
	
		public TrainHeroGetResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroGetResponseProtocolModel")
				.Append("{")
				.Append("levelUps=").Append(levelUps)
				.Append("}")
				.ToString();
		}
	}
}
