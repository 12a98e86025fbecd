/*
 * Request record with one optional int id, which is null when not set; like the other nullable
 * request fields here, its DataModelProperty passes an extra "0" argument.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroFbuyRequestProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "id", true, false, false, false, "0")]
		public int? id;

		public UpdateHeroFbuyRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroFbuyRequestProtocolModel{id=" + this.id + '}';
		}
	}
}
