/*
 * Upgrade counterpart of the amulet model, with the same five nullable stat and ability-level
 * fields. Here they are tagged 21 to 25 and added to ItemUpgradeProtocolModel instead of the item
 * model, under the same DataModel(7).
 */
using proto.protobuf.util;
using System.Xml.Serialization;
using System;

namespace Logic.ProtocolModels
{
	[DataModel(7), ProtoBuf.ProtoContract]
	public sealed class AmuletUpgradeProtocolModel : ItemUpgradeProtocolModel
	{
		public AmuletUpgradeProtocolModel() : base()
		{
		}

		/**
		 * Бонус к силе
		 */
		[DataModelProperty(21, "str", true, false, false, false), ProtoBuf.ProtoMember(21, IsRequired = false)]
		public Nullable<Int16> strength;

		/**
		 * Бонус к ловкости
		 */
		[DataModelProperty(22, "dex", true, false, false, false), ProtoBuf.ProtoMember(22, IsRequired = false)]
		public Nullable<Int16> dexterity;

		/**
		 * Бонус к выносливости
		 */
		[DataModelProperty(23, "vit", true, false, false, false), ProtoBuf.ProtoMember(23, IsRequired = false)]
		public Nullable<Int16> vitality;

		/**
		 * Бонус к атрибутам
		 */
		[DataModelProperty(24, "talent", true, false, false, false), ProtoBuf.ProtoMember(24, IsRequired = false)]
		public Nullable<Int16> talent;

		/**
		 * Текущий уровень умения надетого амулета, начиная с 0
		 */
		[DataModelProperty(25, "abil", true, false, false, false), ProtoBuf.ProtoMember(25, IsRequired = false)]
		public Nullable<SByte> abilityLevel;

		public override string ToString()
		{
			// Output is this class's fields, then "} " followed by the base upgrade model's text.
			// A missing bonus prints as nothing, e.g. "talent=, abilityLevel=0".
			return "AmuletUpgradeProtocolModel{"
				+ "strength=" + strength
				+ ", dexterity=" + dexterity
				+ ", vitality=" + vitality
				+ ", talent=" + talent
				+ ", abilityLevel=" + abilityLevel
				+ "} " + base.ToString();
		}
	}
}
