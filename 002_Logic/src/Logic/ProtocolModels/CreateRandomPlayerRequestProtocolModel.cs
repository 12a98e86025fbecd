/*
 * Request options for creating a random player: an optional class id and sex, plus three optional
 * flags asking for characters, equipment and colors. Every field is nullable, so the sender can
 * leave any option out of the message.
 */
using System;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class CreateRandomPlayerRequestProtocolModel : AbstractData
	{
		public CreateRandomPlayerRequestProtocolModel() : base()
		{
		}

		/**
		 * Класс игрока, если передан
		 */
		[DataModelProperty(1, "c", true, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public Nullable<Int32> classId;

		/**
		 * Пол, если передан
		 */
		[DataModelProperty(2, "sex", true, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public Nullable<Int32> sex;

		/**
		 * Персонажи нужны
		 */
		[DataModelProperty(3, "chars", true, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public Nullable<Boolean> needChars;

		/**
		 * Экипировка нужна
		 */
		[DataModelProperty(4, "equip", true, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public Nullable<Boolean> needEquip;

		/**
		 * Цвета нужны
		 */
		[DataModelProperty(5, "colors", true, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
		public Nullable<Boolean> needColors;

		public override string ToString()
		{
			// Unset options concatenate as empty text, e.g. "classId=, sex=1, needChars=True". A
			// set flag prints as True or False under .NET bool formatting.
			return "CreateRandomPlayerRequestProtocolModel{"
				+ "classId=" + classId
				+ ", sex=" + sex
				+ ", needChars=" + needChars
				+ ", needEquip=" + needEquip
				+ ", needColors=" + needColors
				+ '}';
		}
	}
}
