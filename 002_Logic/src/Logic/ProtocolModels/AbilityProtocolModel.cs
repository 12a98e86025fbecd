/*
 * Carries one ability's state in a protobuf-net message: its prototype id, level, three mana
 * figures, a hint map and the id of the buff it applies. Each field's ProtoMember tag matches the
 * first number in its DataModelProperty.
 */
using System;
using proto.protobuf.util;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// abilityPrototypeId is the only nullable scalar, so it alone can be absent as null; the plain
	/// Int32 fields stay 0 when nothing sets them.
	/// </summary>
	[ProtoBuf.ProtoContract, DataModel]
	public sealed class AbilityProtocolModel : AbstractData
	{
		public AbilityProtocolModel() : base()
		{
		}

		/**
		 * id прототипа умения
		 */
		[DataModelProperty(1, "protoId", true, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public Nullable<Int32> abilityPrototypeId;

		/**
		 * Уровень умения
		 */
		[DataModelProperty(2, "lvl", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public System.Int32 level;

		/**
		 * Затрачиваемая мана без учёта критических умений
		 */
		[DataModelProperty(3, "mn", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public System.Int32 manaBaseCost;

		/**
		 * Затрачиваемая мана без бонуса
		 */
		[DataModelProperty(4, "amn", false, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public Int32 manaActualCost;

		/**
		 * Полный бонус к мане
		 */
		[DataModelProperty(5, "mnb", false, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
		public Int32 manaBonus;

		/**
		 * Подсказки
		 */
		[DataModelProperty(10, "hint", true, false, false, false), ProtoBuf.ProtoMember(10, IsRequired = false)]
		public Dictionary<String, ObjectValue> hints;

		/**
		 * Бафф, который накладывается умением, отсутствует у активных умений.
		 */
		[DataModelProperty(11, "buff", false, false, false, false), ProtoBuf.ProtoMember(11, IsRequired = false)]
		public Int32 buffId;

		public override string ToString()
		{
			// A null abilityPrototypeId or hints concatenates as empty text, e.g.
			// "abilityPrototypeId=, level=3". A non-null Dictionary prints only its type name, not
			// its entries.
			return "AbilityProtocolModel{"
				+ "abilityPrototypeId=" + abilityPrototypeId
				+ ", level=" + level
				+ ", manaBaseCost=" + manaBaseCost
				+ ", manaActualCost=" + manaActualCost
				+ ", manaBonus=" + manaBonus
				+ ", hints=" + hints
				+ ", buffId=" + buffId
				+ '}';
		}
	}
}
