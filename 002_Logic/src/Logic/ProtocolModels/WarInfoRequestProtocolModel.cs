/*
 * Request record with a single int warId under key warId and protobuf number 1; warId reads 0 when
 * unset.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class WarInfoRequestProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1), DataModelProperty(1, "warId", false, false, false, false)]
		public int warId;

		public WarInfoRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarInfoRequestProtocolModel{warId=" + this.warId + '}';
		}
	}
}
