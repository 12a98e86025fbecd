/*
 * Binds a condition type row by id and derives its name and description tag keys. Ids above zero
 * are padded to six digits, so 7 gives TBL_CONDITION_TYPE_000007_NAME; other ids give empty keys.
 */
namespace Logic
{
	public class BattleConditionType : AbstractData
	{
		[PropertyBinder]
		public int id;

		public override int getId ()
		{
			return this.id;
		}
		
		public static string getConditionTypeTagName (int id)
		{
			return id > 0 ? string.Format ("TBL_CONDITION_TYPE_{0:D6}_NAME", id) : string.Empty;
		}
		
		public static string getConditionTypeTagDesc (int id)
		{
			return id > 0 ? string.Format ("TBL_CONDITION_TYPE_{0:D6}_DESCRIPTION", id) : string.Empty;
		}
		
		public string name {
			get { return BattleConditionType.getConditionTypeTagName (this.id); }
		}
		
		public string desc {
			get { return BattleConditionType.getConditionTypeTagDesc (this.id); }
		}
	}
}
