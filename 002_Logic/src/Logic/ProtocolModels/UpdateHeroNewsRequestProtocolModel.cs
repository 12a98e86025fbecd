/*
 * Request record with one optional int time under key tm. It is null when not set and, like the
 * other optional request ids, passes "0" to DataModelProperty.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class UpdateHeroNewsRequestProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "tm", true, false, false, false, "0")]
		public int? time;

		public UpdateHeroNewsRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroNewsRequestProtocolModel{time=" + this.time + '}';
		}
	}
}
