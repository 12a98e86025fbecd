/*
 * Car upgrade request naming the car and the factory under keys "cid" and "fid"; the car upgrade
 * response returns a car model.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarUpgradeRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "cid")]
		public int carId;

		[ProtoMember(2), DataModelProperty(2, "fid")]
		public int factoryId;
		
		public CarUpgradeRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "CarUpgradeRequestProtocolModel{" +
				"carId=" + carId +
				", factoryId=" + factoryId +
				'}';
		}
	}
}
