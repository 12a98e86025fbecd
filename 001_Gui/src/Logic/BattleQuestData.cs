using System.Collections;
using System.Collections.Generic;

namespace Logic
{
	/// <summary>
	/// A battle quest on the map: the opponent who speaks, the friends and enemies of the fight
	/// and the anger of the bargaining (0 to 100).
	/// </summary>
	public class BattleQuestData : QuestBase
	{
		/// <summary>
		/// Result of a bargaining answer, as the server numbers it.
		/// </summary>
		public enum ResultTypes
		{
			UNKNOWN = 0,
			TRADE_BET = 1,
			TRADE_ANGER_OF = 3,
			TRADE_BATTLE = 4
		}

		[PropertyBinder]
		public int anger;

		[PropertyBinder]
		public int cl;

		[PropertyBinder]
		public int fc;

		[PropertyBinder]
		public int ec;

		public UnitRenderData speaker;

		public List<UnitRenderData> friends;

		public List<UnitRenderData> enemies;

		public bool declined;

		public BattleQuestData()
		{
			this._type = QuestTypes.TYPE_BATTLE;
		}

		public QuestPrototype proto()
		{
			return qid != 0 ? GameData.getQuestProto(qid) : null;
		}

		public string reward2str(bool showExp, bool showFame, GameRender.IconSize iconSize)
		{
			return reward2str(showExp, showFame, iconSize, true);
		}

		/// <summary>
		/// Reads an opponent of the quest: a hero becomes a HeroLook, an NPC an NPCSearchData. The
		/// given object is filled when it has the right kind, otherwise a new one is made.
		/// </summary>
		public static UnitRenderData parseOpponent(UnitRenderData target, object data)
		{
			if (data is ProtocolModels.BattleQuestOpponentHeroProtocolModel)
			{
				HeroLook look = target as HeroLook ?? new HeroLook();
				look.parse((data as ProtocolModels.BattleQuestOpponentHeroProtocolModel).opponent, false);
				return look;
			}
			if (data is ProtocolModels.BattleQuestOpponentNPCProtocolModel)
			{
				NPCSearchData npc = target as NPCSearchData ?? new NPCSearchData();
				npc.parse((data as ProtocolModels.BattleQuestOpponentNPCProtocolModel).opponent, false);
				return npc;
			}
			return target;
		}

		private static List<UnitRenderData> _parseOpponents(List<UnitRenderData> old, object data)
		{
			IEnumerable list = data as IEnumerable;
			if (list == null)
				return null;

			List<UnitRenderData> result = new List<UnitRenderData>();
			foreach (object item in list)
			{
				UnitRenderData prev = (old != null && result.Count < old.Count) ? old[result.Count] : null;
				UnitRenderData unit = parseOpponent(prev, item);
				if (unit != null)
					result.Add(unit);
			}
			return result;
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			switch (fieldName)
			{
				case "speaker":
					speaker = fieldValue != null ? parseOpponent(speaker, fieldValue) : null;
					return true;
				case "f":
					friends = _parseOpponents(friends, fieldValue);
					return true;
				case "e":
					enemies = _parseOpponents(enemies, fieldValue);
					return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		public override void clear()
		{
			base.clear();
			speaker = null;
			friends = null;
			enemies = null;
			declined = false;
			anger = 0;
		}
	}
}
