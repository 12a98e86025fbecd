namespace Logic
{
	/// <summary>
	/// Currency of a promo event: the amount the hero holds, restored by one every rtm seconds up
	/// to max, and its price in stars and reals.
	/// </summary>
	public class PromoEventCurrency : AbstractData
	{
		[PropertyBinder]
		public int eid;

		[PropertyBinder]
		public int t;

		[PropertyBinder]
		public int am;

		[PropertyBinder]
		public int max;

		[PropertyBinder]
		public int rtm;

		[PropertyBinder]
		public int ltm;

		[PropertyBinder]
		public int pr;

		[PropertyBinder]
		public int prr;

		public bool isInited()
		{
			return eid != 0;
		}

		/// <summary>
		/// True when the next unit is restored by the given time (seconds).
		/// </summary>
		public bool nextReady(int now)
		{
			return am < max && rtm > 0 && ltm + rtm <= now;
		}

		public void incCoin()
		{
			++am;
			ltm += rtm;
		}

		public void clear()
		{
			eid = 0;
			t = 0;
			am = 0;
			max = 0;
			rtm = 0;
			ltm = 0;
			pr = 0;
			prr = 0;
		}
	}
}
