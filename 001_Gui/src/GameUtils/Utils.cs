/*
 * Shared constants and small helpers. Time constants come in milliseconds (SEC to DAY) and in
 * seconds (the _SEC ones). There is a string format extension, random helpers built on
 * RandomStatic, an in-place shuffle, bit flags stored eight per int, threshold-based adjustments
 * of millisecond durations and same-day checks.
 */
using System;
using Logic;

namespace GameUtils
{
	public static class Utils
	{
		public const int YEAR_DAYS   = 365;
		public const int MONTH_DAYS  = 30;
		public const long SEC         = 1 * 1000;
		public const long MIN         = 60 * SEC;
		public const long HOUR        = 60 * MIN;
		public const long DAY         = 24 * HOUR;
		public const int MIN_SEC     = 60; // seconds in minute
		public const int HOUR_SEC    = 60 * MIN_SEC; // seconds in hour
		public const int DAY_SEC     = 24 * HOUR_SEC; // seconds in day
		public const int DAY_HOUR    = 24; // hours in day

		public static string Frmt(this string format, params object[] args)
		{
			return string.Format(format, args);
		}

		public static int rand(int range)
		{
			return RandomStatic.Next(range);
		}
		/// <summary>
		/// Max is inclusive: rand2(1, 6) yields 1 to 6.
		/// </summary>
		public static int rand2(int min, int max) 
		{
			return RandomStatic.Next(min, max + 1);
		}

		/** 
		 * random long from MIN_VALUE (inclusively) to MAX_VALUE (exclusively)
		 */
		public static long randf(long min, long max)
		{
			var d = RandomStatic.NextDouble();
			// d lies in [0, 1), so min 10 and max 20 give 10 to 19.
			var r = (long) Math.Floor(d * (max - min));
			var res = min + r;
			return res;
		}

		public static int[] shuffle(int[] array)
		{
			if (array != null)
			{
				// Walks down from the end, swapping slot i-1 with a random index below i. Arrays
				// of length 0 or 1 are unchanged, and null is returned as is.
				for (int i = array.Length; i > 1; --i) 
				{
					int rt = rand(i);
					int tmp = array[i - 1];
					array[i - 1] = array[rt];
					array[rt] = tmp;
				}
			}
			return array;
		}

		public static bool isBitOn(int[] bytes, int bit)
		{
			// Only the low 8 bits of each int hold flags: bit 11 is element 1, mask 1 << 3. Null
			// or out-of-range reads as false.
			int pos = bit / 8;
			int offs = bit % 8;
			return bytes != null && pos < bytes.Length && ((bytes[pos] & (1 << offs)) != 0);
		}

		public static void setBitOn(int[] bytes, int bit)
		{
			int pos = bit / 8;
			int offs = bit % 8;
			// Out-of-range writes are ignored.
			if (bytes != null && pos < bytes.Length)
			{
				bytes[pos] |= 1 << (offs & 31);
			}
		}

		public static long truncateSec(long time)
		{
			return truncateSec(time, MIN);
		}

		public static long truncateSec(long time, long minTime)
		{
			if (time >= minTime)
			{
				// At or above the threshold (one minute by default), 990 ms is added: 61 000
				// becomes 61 990. Values below the threshold are unchanged.
				time += SEC - 10;
			}
			return time;
		}

		public static long truncateMin(long time)
		{
			return truncateMin(time, HOUR);
		}

		public static long truncateMin(this long time, long minTime)
		{
			if (time >= minTime)
			{
				// From an hour upward, 59 000 ms is added.
				time += MIN - SEC;
			}
			return time;
		}

		public static long truncateHour(long time)
		{
			return truncateHour(time, DAY);
		}

		public static long truncateHour(long time, long minTime)
		{
			if (time >= minTime)
			{
				time += HOUR - MIN;
			}
			return time;
		}

		public static long truncateTime(this long time)
		{
			return truncateTime(time, false);
		}

		public static long truncateTime(long time, bool useDay)
		{
			const long sec = 1000;
			const long min = sec * 60;
			const long hour = min * 60;
			const long day = hour * 24;
			// Only one branch applies. The day case runs only with useDay. The minute case
			// requires strictly more than a minute. Example: 2 hours gains 59 000 ms.
			if (useDay && time >= day)
			{
				time += hour - min;
			}
			else if (time >= hour)
			{
				time += min - sec;
			}
			else if (time > min)
			{
				time += sec - 10;
			}
			return time;
		}
		
		public static bool isSameDate(int sec1, int sec2)
		{
			// Days are counted by integer division of seconds.
			return sec1/DAY_SEC == sec2/DAY_SEC;
		}

		public static bool isSameDate2(long tm1, long tm2)
		{
			// Same check on milliseconds; the day counts are cast to int.
			return (int)(tm1 / (DAY)) == (int)(tm2 / (DAY));
		}
	}
}
