/*
 * Binds a comparison operator row, its id and short symbol, and maps ids above zero to a six-digit
 * padded name tag key.
 */
namespace Logic
{
	public class BattleConditionCompare : AbstractData
	{
		[PropertyBinder]
		public int id;
		
		[PropertyBinder]
		public string shortName;

		public override int getId ()
		{
			return this.id;
		}
		
		public static string getConditionTagName (int id)
		{
			return id > 0 ? string.Format ("TBL_CONDITION_COMPARE_{0:D6}_NAME", id) : string.Empty;
		}
		
		public string name {
			get { return BattleConditionCompare.getConditionTagName (this.id); }
		}
	}
}
