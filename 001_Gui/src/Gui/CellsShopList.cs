/*
 * A shop list registered as "cells_list" that builds one GeneticsShopSlotWidget for each shop
 * item, in list order, and connects each slot's money-check and buy/use events to the list's own
 * destroy handlers. Both axis overrides return false.
 */
using Common;
using Logic;

using UnityEngine;

namespace Gui
{
    [TypeName("cells_list")]
    public class CellsShopList : ShopList
    {
        protected override void _fillStackWithSlots(StackWidget stackWidget)
        {
            for (int i = 0; i < _shopItems.Count; i++)
            {
                GeneticsShopSlotWidget w = addSlotWidget<GeneticsShopSlotWidget>(stackWidget, _shopItems[i]);
                w.checkMoneyHandler += _destroyOnCheckMoney;
                w.buyUseHandler += _destroyOnBuyUse;
            }
        }

        protected override bool _EnableXAxis
        {
            get
            {
                return false;
            }
        }

        protected override bool _EnableYAxis
        {
            get
            {
                return false;
            }
        }
    }
}
