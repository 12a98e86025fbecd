using System.Xml.Serialization;

namespace Logic.ProtocolModels
{
	/**
	 * Карта. Описывает общие свойства для предмета-карты и конкретного экземпляра предмета-карты
	 */
	[DataModel(2), ProtoBuf.ProtoContract]
	public sealed class CardUpgradeProtocolModel : ItemUpgradeProtocolModel
	{
		/// <summary>
		/// Adds no fields. It is the upgrade form for DataModel id 2.
		/// </summary>
		public CardUpgradeProtocolModel() : base()
		{
		}

		public override string ToString()
		{
			return "CardUpgradeProtocolModel{}"
				+ ' ' + base.ToString();
		}
	}
}
