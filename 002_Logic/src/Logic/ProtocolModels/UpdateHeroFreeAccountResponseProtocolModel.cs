/*
 * Delivers a gift item as one optional ItemProtocolModel. It has the same shape as
 * UpdateHeroBonusFightResponseProtocolModel, with the same key "item" and tag 1.
 */
using System.Text;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Получение подарка
	/// 
	/// </summary>
	[ProtoContract]
	[DataModel(Name = "UpdateHeroFreeAccountResponseProtocolModel")]
	public sealed class UpdateHeroFreeAccountResponseProtocolModel : AbstractData
	{
		
		[ProtoMember(1)]
		[DataModelProperty(Order = 1, Name = "item", IsOptional = true, IsAbstract = true)]
		public ItemProtocolModel item;
	
		public UpdateHeroFreeAccountResponseProtocolModel()
		{
		}
		
		/// <summary>
		/// A non-null item prints through its own ToString, and a null one leaves "item=" empty.
		/// </summary>
		public override string ToString()
		{
			return new StringBuilder()
				.Append("UpdateHeroFreeAccountResponseProtocolModel")
				.Append("{")
				.Append("item=").Append(item)
				.Append("}")
				.ToString();
		}
	}
}
