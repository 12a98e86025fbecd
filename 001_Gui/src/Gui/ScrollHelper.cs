/*
 * Shared scroll timing constants: a deceleration time of 0.8 and a return time of 0.2.
 */
namespace Gui
{
	public static class ScrollHelper
	{
		public const float DECELRATION_TIME = 0.8f;
		public const float RETURN_TIME = 0.2f;
	}
}
