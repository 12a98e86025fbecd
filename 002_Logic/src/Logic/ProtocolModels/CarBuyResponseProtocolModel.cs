/*
 * Car purchase response echoing the car id and embedding a full car list response, whose ToString
 * prints its list type name and accelerate price.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarBuyResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id")]
		public int carId;
		
		[ProtoMember(2), DataModelProperty(2, "list", false, true)]
		public CarListResponseProtocolModel list;
		
		public CarBuyResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "CarBuyResponseProtocolModel{" +
				"carId=" + carId +
				", list=" + list +
				'}';
		}
	}
}
