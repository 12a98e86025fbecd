/*
 * Describes one side of a group war for serialization: group id and name, emblem, an optional
 * rank, and current and maximum war coins. WarCheckStartResponseProtocolModel and
 * WarInfoResponseProtocolModel each hold two of these, one in attacker and one in defender.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class GroupWarInfoProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;

		[global::ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "n", false, false, false, false)]
		public string name;

		[DataModelProperty(3, "em", false, false, false, false), global::ProtoBuf.ProtoMember(3)]
		public GroupEmblemProtocolModel emblem;

		/// <summary>
		/// eloRank is nullable, so a reader can tell a group with no rank from a group ranked 0.
		/// </summary>
		[global::ProtoBuf.ProtoMember(4)]
		[DataModelProperty(4, "rank", true, false, false, false)]
		public int? eloRank;

		[DataModelProperty(5, "coins", false, false, false, false), global::ProtoBuf.ProtoMember(5)]
		public int coins;

		[global::ProtoBuf.ProtoMember(6)]
		[DataModelProperty(6, "coinsMax", false, false, false, false)]
		public int coinsMax;

		public GroupWarInfoProtocolModel()
		{
		}

		public override string ToString()
		{
			return "GroupWarInfoProtocolModel{id=" + this.id + ", name='" + this.name + '\'' + ", emblem=" + this.emblem + ", eloRank=" + this.eloRank + ", coins=" + this.coins + ", coinsMax=" + this.coinsMax + '}';
		}
	}
}
