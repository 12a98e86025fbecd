/*
 * Response record giving warCoinsForSale and warCoinsForSaleTime under keys coinsfs and cfstm.
 * Both are plain ints that read 0 when never assigned.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[DataModel, global::ProtoBuf.ProtoContract]
	public sealed class WarBuyCoinsResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "coinsfs", false, false, false, false)]
		public int warCoinsForSale;

		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "cfstm", false, false, false, false)]
		public int warCoinsForSaleTime;

		public WarBuyCoinsResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarBuyCoinsResponseProtocolModel{warCoinsForSale=" + this.warCoinsForSale + ", warCoinsForSaleTime=" + this.warCoinsForSaleTime + '}';
		}
	}
}
