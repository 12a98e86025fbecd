/*
 * Holds a battle result against an NPC for a mail event: the prototype id, a name id, the battle
 * id, a win flag and an optional reward. It is stored as DataModel 24 under base include tag 1024.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(24)]
	[ProtoContract]
	public sealed class HeroMailEventDataNpcBattleProtocolModel : HeroMailEventDataProtocolModel
	{
		[DataModelProperty(11, "npc", false, false, false, false)]
		[ProtoMember(11)]
		public int npcPrototypeId;
		
		[DataModelProperty(12, "nid", false, false, false, false)]
		[ProtoMember(12)]
		public int nameId;
		
		[DataModelProperty(13, "bid", false, false, false, false)]
		[ProtoMember(13)]
		public int battleId;
		
		[DataModelProperty(14, "win", false, false, false, false)]
		[ProtoMember(14)]
		public bool isWin;
		
		/// <summary>
		/// May be null, and ToString then prints reward= with nothing after it. Otherwise ToString
		/// uses the reward model's own ToString.
		/// </summary>
		[DataModelProperty(15, "rw", true, false, false, false)]
		[ProtoMember(15)]
		public ScriptPrizeProtocolModel reward;
		
		public override string ToString()
		{
			return "HeroMailEventDataNpcBattleProtocolModel{" +
			       "npcPrototypeId=" + npcPrototypeId +
			       ", nameId=" + nameId +
			       ", battleId=" + battleId +
			       ", isWin=" + isWin +
			       ", reward=" + reward +
			       "} " + base.ToString();
		}
	}
}
