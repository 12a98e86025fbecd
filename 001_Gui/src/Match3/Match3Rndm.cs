/*
 * Generates a repeatable pseudo-random sequence from a seed, keeping the start seed and the
 * current state.
 */
using System;

namespace Match3
{
    public sealed class Match3Rndm
    {
		private UInt32	_seed;
		private UInt32	_currentSeed;
		
		public Match3Rndm()
		{
			_init(1);
		}
		
		public Match3Rndm(UInt32 seed)
		{
			_init(seed);
		}
		
		public UInt32	InitialSeed
		{
			get {return _seed;}
		}
		
		public UInt32	CurrentSeed
		{
			get {return _currentSeed;}
		}
		
		private void	_init(UInt32 seed)
		{
			_seed = _currentSeed = seed;
		}
		
		public Double random()
		{
			// Next state is state times 16811 modulo 2147483647; seed 1 becomes 16811.
			_currentSeed = (UInt32)(_currentSeed * 16811 % 2147483647.0);
			return _currentSeed / 2147483647.0 + 2.33e-10;
		}			
		
		public Double random(Int32 min, Int32 max)
		{
			// The result lies in [min, max+1), so randomInt(0, 5) floors to 0 through 5.
			return (random() * (max - min + 1)) + min;
		}
		
		public Int32 randomInt(Int32 min, Int32 max)
		{
			return (Int32)Math.Floor(random(min, max));
		}
		
		public Int32 randomInt(Int32 max)
		{
			return randomInt(0, max);
		}
    }
}
