/*
 * Match-3 purchase request that carries one int id under tag 1; the id reads as 0 when missing.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3BuyRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		public override string ToString()
		{
			return "Match3BuyRequestProtocolModel{id=" + id + "}";
		}
	}
}
