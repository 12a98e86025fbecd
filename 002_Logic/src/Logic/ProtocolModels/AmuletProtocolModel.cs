/*
 * Extends the common item model with amulet-only stat bonuses and an ability level. All of them
 * are nullable, so each can be left out. Tags 101 to 105 match the DataModelProperty numbers, and
 * DataModel(7) is the same number AmuletUpgradeProtocolModel carries.
 */
using System.Xml.Serialization;
using proto.protobuf.util;
using System;

namespace Logic.ProtocolModels
{
	/**
	 * Амулет
	 */
	[DataModel(7), ProtoBuf.ProtoContract]
	public sealed class AmuletProtocolModel : ItemProtocolModel
	{
		public AmuletProtocolModel() : base()
		{
		}

		/**
		 * Бонус к силе
		 */
		[DataModelProperty(101, "str", true, false, false, false), ProtoBuf.ProtoMember(101, IsRequired = false)]
		public Nullable<Int16> strength;

		/**
		 * Бонус к ловкости
		 */
		[DataModelProperty(102, "dex", true, false, false, false), ProtoBuf.ProtoMember(102, IsRequired = false)]
		public Nullable<Int16> dexterity;

		/**
		 * Бонус к выносливости
		 */
		[DataModelProperty(103, "vit", true, false, false, false), ProtoBuf.ProtoMember(103, IsRequired = false)]
		public Nullable<Int16> vitality;

		/**
		 * Бонус к атрибутам
		 */
		[DataModelProperty(104, "talent", true, false, false, false), ProtoBuf.ProtoMember(104, IsRequired = false)]
		public Nullable<Int16> talent;

		/**
		 * Текущий уровень умения надетого амулета, начиная с 0
		 */
		[DataModelProperty(105, "abil", true, false, false, false), ProtoBuf.ProtoMember(105, IsRequired = false)]
		public Nullable<SByte> abilityLevel;

		public override string ToString()
		{
			// Prints this class's fields first, then "} " and the base item's own text. A missing
			// bonus shows as empty, e.g. "strength=, dexterity=3".
			return "AmuletProtocolModel{"
				+ "strength=" + strength
				+ ", dexterity=" + dexterity
				+ ", vitality=" + vitality
				+ ", talent=" + talent
				+ ", abilityLevel=" + abilityLevel
				+ "} " + base.ToString();
		}
	}
}
