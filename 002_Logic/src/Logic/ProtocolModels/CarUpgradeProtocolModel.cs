/*
 * One car upgrade entry tied to a factory and level, holding a status; values for strength,
 * dexterity, vitality, talent and influence; an upgrade time; and money and atomic coin amounts.
 * Every field is a plain int, so any field absent from a message reads as zero, and ToString
 * prints all eleven in declaration order.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarUpgradeProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "fid")]
		public int factoryId;

		[ProtoMember(2), DataModelProperty(2, "lvl")]
		public int upgradeLevel;

		[ProtoMember(3), DataModelProperty(3, "st")]
		public int status;

		/// <summary>
		/// The short keys str, dex, vit, tal and inf match the bonus keys used by the car model.
		/// </summary>
		[ProtoMember(4), DataModelProperty(4, "str")]
		public int strength;

		[ProtoMember(5), DataModelProperty(5, "dex")]
		public int dexterity;

		[ProtoMember(6), DataModelProperty(6, "vit")]
		public int vitality;

		[ProtoMember(7), DataModelProperty(7, "tal")]
		public int talent;

		[ProtoMember(8), DataModelProperty(8, "inf")]
		public int influence;

		[ProtoMember(9), DataModelProperty(9, "tm")]
		public int upgradeTime;

		[ProtoMember(10), DataModelProperty(10, "money")]
		public int money;

		[ProtoMember(11), DataModelProperty(11, "atom")]
		public int atomicCoins;

		public CarUpgradeProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CarUpgradeProtocolModel{" +
				"factoryId=" + factoryId +
				", upgradeLevel=" + upgradeLevel +
				", status=" + status +
				", strength=" + strength +
				", dexterity=" + dexterity +
				", vitality=" + vitality +
				", talent=" + talent +
				", influence=" + influence +
				", upgradeTime=" + upgradeTime +
				", money=" + money +
				", atomicCoins=" + atomicCoins +
				'}';
		}
	}
}
