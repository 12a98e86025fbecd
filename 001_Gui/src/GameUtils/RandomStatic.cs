/*
 * Wraps one shared System.Random behind static methods that forward straight to it, so every
 * caller draws from a single sequence.
 */
using System;

namespace GameUtils
{
	public static class RandomStatic
	{
		/// <summary>
		/// Seeded once, from the hash of a fresh Guid.
		/// </summary>
		private static Random _rnd = new Random(Guid.NewGuid().GetHashCode());
		
		public static int Next()
		{
			return _rnd.Next();
		}

		public static int Next(int maxValue)
		{
			return _rnd.Next(maxValue);
		}

		public static int Next(int minValue, int maxValue)
		{
			return _rnd.Next(minValue, maxValue);
		}
		
		public static void NextBytes(byte[] buffer)
		{
			_rnd.NextBytes(buffer);
		}
		
		public static double NextDouble()
		{
			return _rnd.NextDouble();
		}
	}
}
