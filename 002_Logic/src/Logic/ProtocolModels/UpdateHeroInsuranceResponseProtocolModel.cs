/*
 * Response record giving three plain ints, type, time and percent, under keys type, tm and
 * percent. Unlike the nullable fields of the matching request, these always hold a number after
 * reading, and 0 when never assigned.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class UpdateHeroInsuranceResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "type", false, false, false, false)]
		public int type;

		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "tm", false, false, false, false)]
		public int time;

		[global::ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "percent", false, false, false, false)]
		public int percent;

		public UpdateHeroInsuranceResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroInsuranceResponseProtocolModel{type=" + this.type + ", time=" + this.time + ", percent=" + this.percent + '}';
		}
	}
}
