/*
 * Opponent subtype for a player hero, wrapping a HeroShortProtocolModel under tag 20. Its
 * DataModel number 1 equals the opponentType value the base class gives for a player hero.
 */
namespace Logic.ProtocolModels
{
	[DataModel(1), ProtoBuf.ProtoContract]
	public sealed class BattleQuestOpponentHeroProtocolModel : BattleQuestOpponentProtocolModel
	{
		public BattleQuestOpponentHeroProtocolModel() : base()
		{
		}

		/**
		 * Представление персонажа-игрока
		 */
		[DataModelProperty(20, "opponent", false, true, false, false), ProtoBuf.ProtoMember(20, IsRequired = false)]
		public HeroShortProtocolModel opponent;

		public override string ToString()
		{
			return "BattleQuestOpponentHeroProtocolModel{"
				+ "opponent=" + opponent
				+ "} " + base.ToString();
		}
	}
}
