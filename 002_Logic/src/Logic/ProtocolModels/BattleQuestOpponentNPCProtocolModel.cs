/*
 * Opponent subtype for a non-player fighter, wrapping a BattleFindNPCProtocolModel under tag 20.
 * Its DataModel number 2 matches the NPC value of opponentType in the base class.
 */
namespace Logic.ProtocolModels
{
	[DataModel(2), ProtoBuf.ProtoContract]
	public sealed class BattleQuestOpponentNPCProtocolModel : BattleQuestOpponentProtocolModel
	{
		public BattleQuestOpponentNPCProtocolModel() : base()
		{
		}

		/**
		 * Представление бойца-НИП
		 */
		[DataModelProperty(20, "opponent", false, true, false, false), ProtoBuf.ProtoMember(20, IsRequired = false)]
		public BattleFindNPCProtocolModel opponent;

		public override string ToString()
		{
			return "BattleQuestOpponentNPCProtocolModel{"
				+ "opponent=" + opponent
				+ "} " + base.ToString();
		}
	}
}
