using UnityEngine;

namespace Gameplay
{
	/// <summary>
	/// The gameplay controllers that live through the whole game, made on first use.
	/// </summary>
	public static class GameplayStatics
	{
		private static RouletteController _roulette;

		public static RouletteController Roulette
		{
			get
			{
				if (_roulette == null)
				{
					GameObject obj = new GameObject(typeof(RouletteController).Name);
					Object.DontDestroyOnLoad(obj);
					_roulette = obj.AddComponent<RouletteController>();
				}
				return _roulette;
			}
		}
	}
}
