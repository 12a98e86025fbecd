/*
 * Request record asking for a number of war coins; coins is a plain int, so after reading it
 * always holds a number, 0 by default.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class WarBuyCoinsRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "coins", false, false, false, false), global::ProtoBuf.ProtoMember(1)]
		public int coins;

		public WarBuyCoinsRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarBuyCoinsRequestProtocolModel{coins=" + this.coins + '}';
		}
	}
}
