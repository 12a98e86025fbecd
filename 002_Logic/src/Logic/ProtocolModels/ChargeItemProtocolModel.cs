/*
 * Charged item variant with no fields of its own, marked DataModel(12); ToString prints empty
 * braces, then the base text.
 */
namespace Logic.ProtocolModels
{
	/**
	 * Предмет с зарядом
	 */
	[DataModel(12), ProtoBuf.ProtoContract]
	public sealed class ChargeItemProtocolModel : ItemProtocolModel
	{
		public ChargeItemProtocolModel() : base()
		{
		}

		public override string ToString()
		{
			return "ChargeItemProtocolModel{}"
				+ ' ' + base.ToString();
		}
	}
}
