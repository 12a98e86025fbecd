/*
 * Carries the fight ids on offer plus refresh data: a time value, a refresh flag, the refresh
 * price and a list of ItemPrototypeShopProtocolModel price entries.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Список доступных боев, а также сколько осталось времени до автоматического обновления и показывать ли кнопку обновить
	/// 
	/// 
	/// </summary>
	[DataModel(Name = "UpdateHeroFightResponseProtocolModel")]
	[ProtoContract]
	public sealed class UpdateHeroFightResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "list")]
		public List<int> fights;
		
		[DataModelProperty(Order = 2, Name = "tm")]
		[ProtoMember(2)]
		public int time;
		
		/// <summary>
		/// A plain bool, so it reads as false when the message does not carry it.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(Order = 3, Name = "rf")]
		public bool refresh;
		
		[ProtoMember(4)]
		[DataModelProperty(Order = 4, Name = "price")]
		public int refreshPrice;
		
		/// <summary>
		/// fights and fightPrices are separate lists, and nothing in this class ties an entry in
		/// one to an entry in the other.
		/// </summary>
		[DataModelProperty(Order = 5, Name = "fprice")]
		[ProtoMember(5)]
		public List<ItemPrototypeShopProtocolModel> fightPrices;
	
		public UpdateHeroFightResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroFightResponseProtocolModel")
				.Append("{")
				.Append("fights=").Append(fights)
				.Append(", time=").Append(time)
				.Append(", refresh=").Append(refresh)
				.Append(", refreshPrice=").Append(refreshPrice)
				.Append(", fightPrices=").Append(fightPrices)
				.Append("}")
				.ToString();
		}
	}
}
