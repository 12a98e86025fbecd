/*
 * Links an item prototype and an item level to the ability prototype that item grants, as a
 * protobuf-net message with three tagged fields.
 */
using System;

namespace Logic.ProtocolModels
{
	/**
	 * Умение амулета (то, которое вкладывается алтарём)
	 */
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class AmuletAbilityProtocolModel : AbstractData
	{
		public AmuletAbilityProtocolModel() : base()
		{
		}

		/**
		 * protoId предмета
		 */
		[DataModelProperty(1, "protoId", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public Int32 itemProtoId;

		/**
		 * Уровень умения предмета
		 */
		[DataModelProperty(2, "lvl", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public SByte level;

		/**
		 * protoId умения
		 */
		[DataModelProperty(3, "abil", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public Int32 abilityId;

		public override string ToString()
		{
			// level is an SByte, so it prints as a signed number and can only hold -128 to 127.
			return "AmuletAbilityProtocolModel{"
				+ "itemProtoId=" + itemProtoId
				+ ", level=" + level
				+ ", abilityId=" + abilityId
				+ '}';
		}
	}
}
