/*
 * Holds one battle condition row bound from data through PropertyBinder fields. It turns the row's
 * id into tag keys for its value text and description. The comparer property looks up eqType in
 * GameData's compare table and gives that entry's short symbol.
 */
namespace Logic
{
	public class BattleCondition : AbstractData
	{
		[PropertyBinder]
		public int id;
		
		[PropertyBinder]
		public bool enemy;
		
		[PropertyBinder]
		public int type;
		
		[PropertyBinder]
		public int eqType;
		
		[PropertyBinder]
		public int value;
		
		[PropertyBinder]
		public string image;
		
		[PropertyBinder]
		public int reqLevel;
		
		[PropertyBinder]
		public int cost;
		
		[PropertyBinder]
		public bool enabled;

		public override int getId ()
		{
			return this.id;
		}
		
		public static string getBattleConditionTagValue (int id)
		{
			// D6 pads the id to six digits, so id 42 gives TBL_BATTLE_CONDITION_000042_VALUE_TEXT;
			// ids of zero or below give an empty key.
			return id > 0 ? string.Format ("TBL_BATTLE_CONDITION_{0:D6}_VALUE_TEXT", id) : string.Empty;
		}
		
		public static string getBattleConditionTagDesc (int id)
		{
			return id > 0 ? string.Format ("TBL_BATTLE_CONDITION_{0:D6}_DESCRIPTION", id) : string.Empty;
		}
		
		public string valueText {
			get { return BattleCondition.getBattleConditionTagValue (this.id); }
		}
		
		public string description {
			get { return BattleCondition.getBattleConditionTagDesc (this.id); }
		}
		
		public string comparer
		{
			get
			{
				BattleConditionCompare result = GameData.getConditionCompare(this.eqType);
				// A missing entry, an entry id of zero or below, or a plain equals sign all give
				// an empty string.
				if (result != null && result.id > 0 && result.shortName != "=")
				{
					return result.shortName;
				}
				return string.Empty;
			}
		}
	}
}
