/*
 * Reports the level reached in one upgradable characteristic of one car, keyed by the car id and
 * an integer characteristic type.
 */
using System;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// The three fields are tagged 1 to 3 in both attributes.
	/// </summary>
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class CarElementProtocolModel : AbstractData
	{
		public CarElementProtocolModel() : base()
		{
		}

		/**
		 * Уникальный идентификатор машины
		 */
		[DataModelProperty(1, "cid", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public Int32 carId;

		/**
		 * Тип прокачиваемой характеристики
		 */
		[DataModelProperty(2, "t", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
		public Int32 upgradeType;

		/**
		 * Текущий уровень прокачиваемой характеристики
		 */
		[DataModelProperty(3, "lvl", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
		public Int32 upgradeLevel;

		public override string ToString()
		{
			// All fields are non-nullable Int32, so an unset model prints "carId=0, upgradeType=0,
			// upgradeLevel=0".
			return "CarElementProtocolModel{"
				+ "carId=" + carId
				+ ", upgradeType=" + upgradeType
				+ ", upgradeLevel=" + upgradeLevel
				+ '}';
		}
	}
}
