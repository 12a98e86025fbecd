/*
 * Response record with a single bool? ticket; ToString prints ticket=True, ticket=False, or an
 * empty value when ticket is null.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroTicketsResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "ticket", true, false, false, false), global::ProtoBuf.ProtoMember(1)]
		public bool? ticket;

		public UpdateHeroTicketsResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroTicketsResponseProtocolModel{ticket=" + this.ticket + '}';
		}
	}
}
