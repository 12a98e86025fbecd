/*
 * The reply to a PvP fight holds the battle data, the hero's PvP state and the winner flag in
 * protobuf fields 1 to 3.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PvpFightResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "battleData", true, false, false, false), ProtoMember(1)]
		public BattleDataProtocolModel battleData;

		[DataModelProperty(2, "pvp", true, false, false, false), ProtoMember(2)]
		public HeroPvpProtocolModel pvp;

		/// <summary>
		/// This is nullable, so when it is absent it stays null rather than false, and ToString
		/// then prints nothing for it.
		/// </summary>
		[DataModelProperty(3, "winner", true, false, false, false), ProtoMember(3)]
		public bool? winner;

		public override string ToString()
		{
			return "PvpFightResponseProtocolModel{battleData=" + battleData + ", pvp=" + pvp + ", winner=" + winner + "}";
		}
	}
}
