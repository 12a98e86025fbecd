/*
 * Item variant with no fields of its own, marked DataModel(8); ToString prints empty braces, a
 * space, then the base text.
 */
namespace Logic.ProtocolModels
{
	/**
	 * Предметы из новой системы гильдии
	 */
	[DataModel(8), ProtoBuf.ProtoContract]
	public sealed class ClubItemProtocolModel : ItemProtocolModel
	{
		public ClubItemProtocolModel() : base()
		{
		}

		public override string ToString()
		{
			return "ClubItemProtocolModel{}"
				+ ' ' + base.ToString();
		}
	}
}
