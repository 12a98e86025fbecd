/*
 * Response that carries one int exchange value under tag 1; it is never null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3BuyResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "exchange", false, false, false, false), ProtoMember(1)]
		public int exchange;

		public override string ToString()
		{
			return "Match3BuyResponseProtocolModel{exchange=" + exchange + "}";
		}
	}
}
