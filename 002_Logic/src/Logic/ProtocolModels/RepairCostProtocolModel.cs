/*
 * The price of a repair in two currencies, money and stars, as protobuf fields 1 and 2.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class RepairCostProtocolModel : AbstractData
	{
		[DataModelProperty(1, "money", false, false, false, false), ProtoMember(1)]
		public int money;

		[DataModelProperty(2, "stars", false, false, false, false), ProtoMember(2)]
		public int stars;

		public override string ToString()
		{
			return "RepairCostProtocolModel{money=" + money + ", stars=" + stars + "}";
		}
	}
}
