using System;
using Logic;

namespace Gui
{
	/// <summary>
	/// The club's shop of battle boosts. Absorbents sort to the end of the list; a fully
	/// intoxicated hero is scrolled to them.
	/// </summary>
	[TypeName("buff_shop_list")]
	public class BuffShopList : ShopList
	{
		public void ScrollToAdsorbent()
		{
			if (_scrollBarWidget == null)
				return;

			foreach (ShopSlotWidget slot in _slotWidgets)
			{
				ItemProto proto = slot.Proto;
				if (proto != null && proto.isAbsorbent())
				{
					_scrollBarWidget.SetPos(Math.Min(slot.X, _scrollBarWidget.MaxScrollPos));
					return;
				}
			}
		}
	}
}
