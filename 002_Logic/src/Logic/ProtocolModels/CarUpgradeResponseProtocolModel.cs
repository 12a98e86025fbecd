/*
 * Car upgrade response carrying one car model, printed through that model's ToString, or as an
 * empty value when null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class CarUpgradeResponseProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "car")]
		public CarProtocolModel car;

		public CarUpgradeResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CarUpgradeResponseProtocolModel{" +
				"car=" + car +
				'}';
		}
	}
}
