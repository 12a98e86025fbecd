/*
 * Groups character hints into one general list and four per-stat lists for strength, dexterity,
 * vitality and talent, under tags 1 to 5. Each list is nullable, and a null list is simply left
 * out.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	/**
	 * Контейнер для подсказок характеристик
	 */
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class CharacterHintContainerProtocolModel : AbstractData
	{
		public CharacterHintContainerProtocolModel() : base()
		{
		}

		/**
		 * Общие подсказки
		 */
		[DataModelProperty(1, "hints", true, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public List<CharacterHintProtocolModel> hints;

		/**
		 * Подсказки по силе
		 */
		[DataModelProperty(2, "str", true, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public List<CharacterHintProtocolModel> strength;

		/**
		 * Подсказки по ловкости
		 */
		[DataModelProperty(3, "dex", true, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public List<CharacterHintProtocolModel> dexterity;

		/**
		 * Подсказки по выносливости
		 */
		[DataModelProperty(4, "vit", true, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public List<CharacterHintProtocolModel> vitality;

		/**
		 * Подсказки по атрибуту
		 */
		[DataModelProperty(5, "tal", true, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
		public List<CharacterHintProtocolModel> talent;

		public override string ToString()
		{
			// List<T> does not override ToString, so each non-null list prints as its type name
			// rather than its hints, and a null list prints as empty text. Iterate the lists to
			// see the entries.
			return "CharacterHintContainerProtocolModel{"
				+ "hints=" + hints
				+ ", strength=" + strength
				+ ", dexterity=" + dexterity
				+ ", vitality=" + vitality
				+ ", talent=" + talent
				+ '}';
		}
	}
}
