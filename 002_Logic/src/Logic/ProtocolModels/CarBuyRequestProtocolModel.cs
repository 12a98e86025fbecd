/*
 * Car purchase request naming the car by id under key "id"; an unset id deserializes as zero.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarBuyRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id")]
		public int carId;
		
		public CarBuyRequestProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "CarBuyRequestProtocolModel{" +
				"carId=" + carId +
				'}';
		}
	}
}
