/*
 * Shop list built from the TabShopListBig prototype. It receives touches and fills its stack with
 * one ShopSlotWidget for each shop item, in _shopItems order.
 */
using Logic;
using Common;

namespace Gui
{
    [TypeName("shop_list_big")]
    public class TabShopListBig : ShopList
    {
        public TabShopListBig()
        {
            _wantTouches = true;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TabShopListBig");
        }        

        protected override void _fillStackWithSlots(StackWidget stackWidget)
        {
            for (int i = 0; i < _shopItems.Count; ++i)
                addSlotWidget<ShopSlotWidget>(stackWidget, _shopItems[i]);
        }
    }
}
