namespace Animations
{
	/// <summary>
	/// Start depths of a SearchPath: All searches the path anywhere in the tree (pattern mode).
	/// </summary>
	public static class FindChildMode
	{
		public const int All = -1;
	}
}
