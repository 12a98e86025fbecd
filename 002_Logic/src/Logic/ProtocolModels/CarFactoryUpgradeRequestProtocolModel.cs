/*
 * Factory upgrade request carrying only the factory id under key "id"; an unset id reads as zero
 * after deserialization.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class CarFactoryUpgradeRequestProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id")]
		public int factoryId;

		public CarFactoryUpgradeRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CarFactoryUpgradeRequestProtocolModel{" +
				"factoryId=" + factoryId +
				'}';
		}
	}
}
