/*
 * Returns one program's level-up data as a nested HeroLevelUpDataProtocolModel marked optional, so
 * a reply may carry none. The same type fills the trains list of
 * TrainHeroProgramsResponseProtocolModel.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Ответ на посмотреть программу
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "TrainHeroLookResponseProtocolModel")]
	public sealed class TrainHeroLookResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "levelUpData", IsOptional = true, IsAbstract = true)]
		public HeroLevelUpDataProtocolModel levelUpData;
	
		public TrainHeroLookResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroLookResponseProtocolModel")
				.Append("{")
				.Append("levelUpData=").Append(levelUpData)
				.Append("}")
				.ToString();
		}
	}
}
