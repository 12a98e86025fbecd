namespace Logic
{
	/// <summary>
	/// A set of bit flags.
	/// </summary>
	public class CFlags
	{
		private uint _value;

		public static uint sSetBit(int bit)
		{
			return 1u << bit;
		}

		/// <summary>
		/// Sets the given flags, or clears them when value is false.
		/// </summary>
		public void Init(uint flags, bool value)
		{
			if (value)
				_value |= flags;
			else
				_value &= ~flags;
		}

		/// <summary>
		/// True when any of the given flags is set.
		/// </summary>
		public bool Is(uint flags)
		{
			return (_value & flags) != 0;
		}

		public void Clear()
		{
			_value = 0;
		}
	}
}
