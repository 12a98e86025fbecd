/*
 * Response that reports the mech power and the point price as two ints at protobuf-net tags 1 and
 * 2. Both are plain ints, so a zero value and a missing tag read back the same.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class MechBuyPointsResponseProtocolModel : AbstractData
	{
		public MechBuyPointsResponseProtocolModel()
		{
		}

		[DataModelProperty(1, "power", false, false, false, false)]
		[ProtoMember(1)]
		public int mechPower;

		[DataModelProperty(2, "pr", false, false, false, false)]
		[ProtoMember(2)]
		public int pointPrice;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"MechBuyPointsResponseProtocolModel{mechPower=",
				this.mechPower,
				", pointPrice=",
				this.pointPrice,
				'}'
			});
		}
	}
}
