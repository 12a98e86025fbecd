/*
 * Describes one active buff: its id, an Int32 end time, an optional level, two optional flags for
 * energy and fight restoration, and a hint map under tag 15. The level and flags are nullable, so
 * a buff can omit any of them.
 */
using System;
using proto.protobuf.util;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class BuffProtocolModel : AbstractData
	{
		public BuffProtocolModel() : base()
		{
		}

		/**
		 * Уникальный идентификатор бафа
		 */
		[DataModelProperty(1, "protoId", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public Int32 id;

		/**
		 * Дата окончания действия бафа
		 */
		[DataModelProperty(2, "tm", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public Int32 endTime;

		/**
		 * Восстановление энергии
		 */
		[DataModelProperty(3, "energy", true, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public Boolean? restoringEnergy;

		/**
		 * Восстановление боёв
		 */
		[DataModelProperty(4, "f", true, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public Boolean? restoringFights;

		/**
		 * Уровень бафа
		 */
		[DataModelProperty(5, "lvl", true, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
		public Int32? level;

		/**
		 * Подсказка
		 */
		[DataModelProperty(15, "hint", true, false, false, false), ProtoBuf.ProtoMember(15, IsRequired = false)]
		public Dictionary<String, ObjectValue> hint;

		public override string ToString()
		{
			// Null flags and a null level concatenate as empty text, e.g. "restoringEnergy=,
			// level=2". A non-null hint map prints only its type name.
			return "BuffProtocolModel{"
				+ "id=" + id
				+ ", endTime=" + endTime
				+ ", restoringEnergy=" + restoringEnergy
				+ ", restoringFights=" + restoringFights
				+ ", level=" + level
				+ ", hint=" + hint
				+ '}';
		}
	}
}
