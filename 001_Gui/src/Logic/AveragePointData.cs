/*
 * Holds average points for one level, keyed by level, and is built from a serialized value parsed
 * into an int array.
 */
namespace Logic
{
	public class AveragePointData : AbstractData
	{
		[PropertyBinder]
		public int level;

		[PropertyBinder]
		public int total;

		[PropertyBinder]
		public int dnk1;

		[PropertyBinder]
		public int dnk2;

		public const int AVG_TOTAL = 0;
		public const int AVG_GENOME_MAX1 = 1;
		public const int AVG_GENOME_MAX2 = 2;

		public AveragePointData(string val)
		{
			init(parseAsArray(val));
		}

		override public int getId()
		{
			return level;
		}

		/// <summary>
		/// Positions 0, 1 and 2 of the array fill total, dnk1 and dnk2, matching the AVG_ index
		/// constants.
		/// </summary>
		void init (int[] data)
		{
            total = getArrayValue(data,  0);
			dnk1 = getArrayValue(data, 1);
			dnk2 = getArrayValue(data, 2);
		}
	}
}
