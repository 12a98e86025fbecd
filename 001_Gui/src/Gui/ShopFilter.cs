/*
 * Shop item filters; Invalid is 0 and All is set explicitly to 1.
 */
namespace Gui
{
	public enum ShopFilter
	{
		Invalid = 0,
		All = 1,
		PriceAvailable,
		LevelAvailable,
		Available
	}
}
