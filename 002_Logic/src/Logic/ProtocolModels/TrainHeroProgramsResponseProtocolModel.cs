/*
 * Lists the training programs on offer, together with the master id and three integer costs named
 * look, refresh and change. The programs are HeroLevelUpDataProtocolModel entries, the same type
 * that TrainHeroLookResponseProtocolModel returns singly.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Запрос всех доступных программ
	/// 
	/// Response=TrainHeroProgramsResponse
	/// </summary>
	[DataModel(Name = "TrainHeroProgramsResponseProtocolModel")]
	[ProtoContract]
	public sealed class TrainHeroProgramsResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "trains")]
		public List<HeroLevelUpDataProtocolModel> trains;
		
		/// <summary>
		/// Here masterId is a plain int with no optional flag, so it reads 0 when absent. The
		/// training requests, by contrast, use a nullable int.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(Order = 2, Name = "masterId")]
		public int masterId;
		
		[DataModelProperty(Order = 3, Name = "lookCost")]
		[ProtoMember(3)]
		public int lookCost;
		
		[DataModelProperty(Order = 4, Name = "refreshCost")]
		[ProtoMember(4)]
		public int refreshCost;
		
		[ProtoMember(5)]
		[DataModelProperty(Order = 5, Name = "changeCost")]
		public int changeCost;
	
		public TrainHeroProgramsResponseProtocolModel()
		{
		}
		
		/// <summary>
		/// The trains list prints as its List type name, while the costs print as numbers.
		/// </summary>
		public override string ToString()
		{
			return new StringBuilder()
				.Append("TrainHeroProgramsResponseProtocolModel")
				.Append("{")
				.Append("trains=").Append(trains)
				.Append(", masterId=").Append(masterId)
				.Append(", lookCost=").Append(lookCost)
				.Append(", refreshCost=").Append(refreshCost)
				.Append(", changeCost=").Append(changeCost)
				.Append("}")
				.ToString();
		}
	}
}
