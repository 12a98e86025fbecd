/*
 * Base of the two opponent variants. protobuf-net records which subclass was sent through the
 * ProtoInclude tags 1001 and 1002, while opponentType carries the same distinction as a plain
 * field.
 */
namespace Logic.ProtocolModels
{
	[DataModel, ProtoBuf.ProtoContract, ProtoBuf.ProtoInclude(1001, typeof(BattleQuestOpponentHeroProtocolModel)), ProtoBuf.ProtoInclude(1002, typeof(BattleQuestOpponentNPCProtocolModel))]
	public class BattleQuestOpponentProtocolModel : AbstractData
	{
		public BattleQuestOpponentProtocolModel() : base()
		{
		}

		/**
		 *  Тип бойца: 1: Герой-игрок; 2: НПС
		 */
		[DataModelProperty(1, "t", false, false, false, true), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public int opponentType;

		public override string ToString()
		{
			return "BattleQuestOpponentProtocolModel{"
				+ "opponentType=" + opponentType
				+ '}';
		}
	}
}
