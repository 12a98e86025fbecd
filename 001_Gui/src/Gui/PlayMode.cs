namespace Animations
{
	/// <summary>
	/// Speeds passed to ISymbol.Play: Pause holds the frame, Play runs at normal speed.
	/// </summary>
	public static class PlayMode
	{
		public const sbyte Pause = 0;
		public const sbyte Play = 1;
	}
}
