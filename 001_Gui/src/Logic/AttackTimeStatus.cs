/*
 * Holds one attack's timing and outcome, keyed by id; res starts at RESULT_NONE, and the RESULT_
 * constants give its win and lose codes.
 */
namespace Logic
{
	public class AttackTimeStatus : AbstractData
	{
		[PropertyBinder]
		public int id;
		[PropertyBinder]
		public long atm = 0L;

		[PropertyBinder]
		public int res = RESULT_NONE;

		[PropertyBinder]
		public bool? rvg;

        [PropertyBinder]
        public int? shet;
        
		public const int RESULT_NONE = 0;
		public const int RESULT_WIN = 1;
		public const int RESULT_LOSE = 2;
		

		public AttackTimeStatus()
		{
		}

		override public int getId()
		{
			return id;
		}
	}
}
