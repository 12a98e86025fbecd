/*
 * Shop tab kinds, with Invalid as zero, the default value.
 */
namespace Gui
{
	public enum ShopTabs
	{
		Invalid = 0,
		Category,
		ListBig,
		ListSmall,
		Advert
	}
}
