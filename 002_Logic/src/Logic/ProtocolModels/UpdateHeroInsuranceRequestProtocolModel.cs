/*
 * Request record with two optional ints, type and dayType, under keys t and d. Each is null when
 * not set, and each passes the extra "0" argument to DataModelProperty.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class UpdateHeroInsuranceRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "t", true, false, false, false, "0")]
		[global::ProtoBuf.ProtoMember(1)]
		public int? type;
		
		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "d", true, false, false, false, "0")]
		public int? dayType;

		public UpdateHeroInsuranceRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroInsuranceRequestProtocolModel{type=" + this.type + ", dayType=" + this.dayType + '}';
		}
	}
}
