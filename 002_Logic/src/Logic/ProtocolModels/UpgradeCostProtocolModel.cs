/*
 * The cost of an upgrade: free money, bought money, stars and a chance value, all plain ints in
 * fields 1 to 4. The short keys mf and mb stand for moneyFree and moneyBuy.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class UpgradeCostProtocolModel : AbstractData
	{
		[DataModelProperty(1, "mf", false, false, false, false), ProtoMember(1)]
		public int moneyFree;

		[DataModelProperty(2, "mb", false, false, false, false), ProtoMember(2)]
		public int moneyBuy;

		[DataModelProperty(3, "stars", false, false, false, false), ProtoMember(3)]
		public int stars;

		[DataModelProperty(4, "chance", false, false, false, false), ProtoMember(4)]
		public int chance;

		public override string ToString()
		{
			return "UpgradeCostProtocolModel{moneyFree=" + moneyFree + ", moneyBuy=" + moneyBuy + ", stars=" + stars + ", chance=" + chance + "}";
		}
	}
}
