/*
 * Request record with one optional int id under key id, null when unset. It is laid out like
 * UpdateHeroFbuyRequestProtocolModel, including the extra "0" argument.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class UpdateHeroTtrRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", true, false, false, false, "0")]
		[global::ProtoBuf.ProtoMember(1)]
		public int? id;

		public UpdateHeroTtrRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroTtrRequestProtocolModel{id=" + this.id + '}';
		}
	}
}
