/*
 * Delivers a gift item as one optional ItemProtocolModel in field 1, with the same shape as
 * UpdateHeroFreeAccountResponseProtocolModel. A null item prints as "item=" with no value.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Получение подарка
	/// 
	/// </summary>
	[DataModel(Name = "UpdateHeroBonusFightResponseProtocolModel")]
	[ProtoContract]
	public sealed class UpdateHeroBonusFightResponseProtocolModel : AbstractData
	{
		
		[DataModelProperty(Order = 1, Name = "item", IsOptional = true, IsAbstract = true)]
		[ProtoMember(1)]
		public ItemProtocolModel item;
	
		public UpdateHeroBonusFightResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroBonusFightResponseProtocolModel")
				.Append("{")
				.Append("item=").Append(item)
				.Append("}")
				.ToString();
		}
	}
}
