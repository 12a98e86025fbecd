/*
 * Shop slot whose price is shown in music box tokens and whose purchase uses the music box buy
 * mode.
 */
using UnityEngine;
using Logic;

namespace Gui
{   
	public class MusBoxShopSlotWidget : ShopSlotWidget
	{      
		int tokenCost = 0;
		
		public MusBoxShopSlotWidget() : base()
		{
	        _hintParams.SetParam("noPrice", true);
		}

		/// <summary>
		/// Left empty, so the slot gets its data from initMusBoxShopData instead.
		/// </summary>
		public override void Init(ShopItemData localData, bool fullShow)
		{
		}
		
		public void initMusBoxShopData(MusBoxShopData data)
		{
			Clear();
			// Clear runs first, so null data or a missing prototype leaves an empty slot.
			if (data == null || data.Proto == null)
				return ;
			
            ShopItemData temp_data = new ShopItemData(data);
			SetButtonColor(ShopSlotWidget.BLUE_SLOT_COLOR, ShopSlotWidget.BLUE_STAR_COLOR);

			_data = temp_data;
			_proto = data.Proto;
			tokenCost = data.cost;
			
            _setItemImage(GameData.hero);
		}
		
		protected override void _setCost(HeroData hero)
		{
			// The token cost is colored against the coins in MusBoxForm.
			_priceTextBox.Text = GameRender.getColoredCost(tokenCost, MusBoxForm.coins, GameRender.CurrencyType.TOKEN, GameRender.IconSize.BIG);
	        _priceTextBox.Visible = true;      
		}

	    protected override ShopBuyMessageForm.BuyMode getBuyMode()
	    {
	        return ShopBuyMessageForm.BuyMode.MODE_MUSBOX;
	    }
	}   
}
