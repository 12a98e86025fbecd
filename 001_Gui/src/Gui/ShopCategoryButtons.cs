/*
 * Shop category buttons; Invalid is zero, so an unset value reads as Invalid.
 */
namespace Gui
{
	public enum ShopCategoryButtons
	{
		Invalid = 0,
		Weapon,
		Acoustics,
		Instruments,
		Pets,
		Furniture,
		Posters,
		Amulets,
		Safes,
		Luxury,
		Present,
		AdvertBtn,
		Vip
	}
}
