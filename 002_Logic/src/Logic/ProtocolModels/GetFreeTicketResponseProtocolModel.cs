/*
 * Answers a free-ticket request with a single bool flag sent under protobuf tag 1.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetFreeTicketResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "ticket", false, false, false, false)]
		public bool ticket;

		public GetFreeTicketResponseProtocolModel()
		{
		}

		/// <summary>
		/// Prints ticket=True or ticket=False; a plain bool here is never null.
		/// </summary>
		public override string ToString()
		{
			return "GetFreeTicketResponseProtocolModel{ticket=" + this.ticket + '}';
		}
	}
}
