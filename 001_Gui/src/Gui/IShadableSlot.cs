/*
 * A slot that turns its shading on or off and decides from shop item data whether shading is
 * needed.
 */
namespace Gui
{
	public interface IShadableSlot
	{
		void SetShading(bool bShade);

		bool NeedShading(ShopItemData data);
	}
}
