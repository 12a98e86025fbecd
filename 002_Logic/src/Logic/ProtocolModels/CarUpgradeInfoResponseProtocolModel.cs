/*
 * Upgrade info response listing upgrade entries alongside the car id; ToString prints the list's
 * type name, not each entry.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarUpgradeInfoResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "list")]
		public List<CarUpgradeProtocolModel> list;
		
		[ProtoMember(2), DataModelProperty(2, "id")]
		public int carId;
		
		public CarUpgradeInfoResponseProtocolModel()
		{
		}
		
		public override string ToString()
		{
			return "CarUpgradeInfoResponseProtocolModel{" +
				"list=" + list +
				", carId=" + carId +
				'}';
		}
	}
}
