/*
 * Upgrade info request naming a car by id; the response returns that id together with its upgrade
 * entries.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class CarUpgradeInfoRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id")]
		public int carId;
		
		public CarUpgradeInfoRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "CarUpgradeInfoRequestProtocolModel{" +
				"carId=" + carId +
				'}';
		}
	}
}
