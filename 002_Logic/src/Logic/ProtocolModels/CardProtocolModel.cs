namespace Logic.ProtocolModels
{
	/**
	 * Карта. Описывает общие свойства для предмета-карты и конкретного экземпляра предмета-карты
	 */
	[DataModel(2), ProtoBuf.ProtoContract]
	public sealed class CardProtocolModel : ItemProtocolModel
	{
		/// <summary>
		/// Adds no fields. It exists so that DataModel id 2 maps to a card item.
		/// </summary>
		public CardProtocolModel() : base()
		{
		}

		/// <summary>
		/// Prints "CardProtocolModel{} " followed by the base summary.
		/// </summary>
		public override string ToString()
		{
			return "CardProtocolModel{}"
				+ ' ' + base.ToString();
		}
	}
}
