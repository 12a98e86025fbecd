namespace Logic.ProtocolModels
{
	/// <summary>
	/// Quest that leads to battles. Tags 2 and 3 are not used here.
	/// </summary>
	[DataModel, ProtoBuf.ProtoContract]
	public sealed class BattleQuestProtocolModel : AbstractData
	{
		public BattleQuestProtocolModel() : base()
		{
		}

		/**
		 * Ограниченное представление квеста
		 */
		[DataModelProperty(1, "quest", false, true, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
		public QuestBaseProtocolModel quest;

		/**
		 * 0 - провести бой с одним персонажем/НПС, 1 - провести бои со всеми персонажами
		 */
		[DataModelProperty(4, "anger", false, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
		public sbyte angry;

		/**
		 * Особый класс квеста (используется для групповых квестов)
		 */
		[DataModelProperty(5, "cl", true, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
		public int? questClass;

		/**
		 * Представление говорящего персонажа
		 */
		[DataModelProperty(6, "speaker", true, false, false, false), ProtoBuf.ProtoMember(6, IsRequired = false)]
		public BattleQuestOpponentProtocolModel speaker;

		/**
		 *  Количество входящих в команду выполняющего квест игрока.
		 */
		[DataModelProperty(7, "fc", true, false, false, false), ProtoBuf.ProtoMember(7, IsRequired = false)]
		public int? friendCount;

		/**
		 *  Количество врагов персонажа.
		 */
		[DataModelProperty(8, "ec", true, false, false, false), ProtoBuf.ProtoMember(8, IsRequired = false)]
		public int? enemiesCount;

		/// <summary>
		/// speaker is declared with the base opponent type, but it prints through the subclass's
		/// override when a subclass is set.
		/// </summary>
		public override string ToString()
		{
			return "BattleQuestProtocolModel{"
				+ "quest=" + quest
				+ ", angry=" + angry
				+ ", questClass=" + questClass
				+ ", speaker=" + speaker
				+ ", friendCount=" + friendCount
				+ ", enemiesCount=" + enemiesCount
				+ '}';
		}
	}
}
