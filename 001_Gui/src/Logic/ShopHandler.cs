/*
 * Handles shop replies for buying, selling, next-available items and graveyard recovery, with one
 * callback per sub-command. Buy and sell keep GameData's inventory, prototype prices and the
 * hero's inventory view in step, then notify INVENTORY_CHANGED. Failures are offered to
 * SpecialOfferHandler first, then filtered before an error is shown, and are always reported as
 * handled.
 */
namespace Logic
{
	using ProtocolModels;
	
	using Gui;
	using Network;
	using Statistics;

	public class ShopHandler: AbstractHandler
	{		
		public const string COMMAND_NAME = "shop";
		
		public const string SHOP_LIST = "list";
		public const string SHOP_BUY = "buy";
		public const string SHOP_SELL = "sell";
		public const string SHOP_SELL_PRICE = "sp";
		public const string SHOP_NEXT = "next";
		public const string SHOP_GRAVEYARD = "graveyard";

		public static string CommandBuy { get {return "shop.buy";}}
		
		/// <summary>
		/// Set in each constructor, so it refers to the most recently created handler and is null
		/// until one exists.
		/// </summary>
		public static ShopHandler instance = null;
		
		public ShopHandler(NetworkClient client) :
			base(client)
		{
			instance = this;
			
			_registerHandler(SHOP_LIST, handleList);
			_registerHandler(SHOP_BUY, handleBuy);
			_registerHandler(SHOP_SELL, handleSell);
			_registerHandler(SHOP_SELL_PRICE, handleSellPrice);
			_registerHandler(SHOP_NEXT, handleNext);
			_registerHandler(SHOP_GRAVEYARD, handleGraveyard);
		}
				
		private void handleList(NetworkEventResponse evt)
		{
		}
		
		private void handleBuy(NetworkEventResponse evt)
		{
			var model = evt.GetModel<ShopBuyResponseProtocolModel>();
			if (model == null)
				return;

			var i = GameData.parseItem(GameData.hero.id, model.item, true);
			
			if (i != null)
			{
				// A custom cost in the reply overrides the bought item's prototype price.
				if (model.customCost != null)
				{
					var proto = i.proto;
					if (proto != null)
					{
						var sData = new ShopData();
						sData.parse(model.customCost, compareData: false);
						proto.initCustomPrice(sData);
					}
				}
				
				HeroInventory.updateSelfInventory();
				GameData.hero.notify(DataEvent.SubType.INVENTORY_CHANGED);

				// A virtual purchase is logged under the item's name, and only when parsing
				// produced an item.
				GlobalLogEvent.fireEvent(
					"purchaseVirtual",
					VirtualGoods.getShopItemName(i));
			}
		}
		
		private void handleSell(NetworkEventResponse evt)
		{
			var model = evt.GetModel<ShopSellResponseProtocolModel>();
			if (model == null)
				return;
			
			if (model.itemId == 0)
				return;
			
			// The custom cost is applied to the prototype with the cost's own id, independent of
			// the sold item.
			if (model.customCost != null && model.customCost.id != 0)
			{
				ItemProto proto = GameData.getItemProto(model.customCost.id);

				if (proto != null)
				{
					var sData = new ShopData();
					sData.parse(model.customCost, compareData: false);
					proto.initCustomPrice(sData);
				}
			}
			
			// When removal yields no item, the inventory view is not refreshed and no notice is
			// sent.
			Item item = GameData.removeSelfItem(model.itemId, true);
			
			if (item != null)
			{
				HeroInventory.updateSelfInventory();
				GameData.hero.notify(DataEvent.SubType.INVENTORY_CHANGED);
				
				// Removing an item with fbr set also sends an update.flist request.
				if (item.fbr)
				{
					_client.SendQuery("update.flist", null, true);
				}
			}
		}

		private void handleNext(NetworkEventResponse evt)
		{
			// The model is stored without a null check and replaces the previous list.
			GameData.phantomStudioItems = evt.GetModel<NextAvailableListResponseProtocolModel>();
		}

		private void handleGraveyard(NetworkEventResponse evt)
		{
			if (evt.rawDataObj == null)
				return;

			var model = evt.GetModel<ShopGraveyardResponseProtocolModel>();
			if (model==null)
				return;

			if (model.item != null)
			{
				var i = GameData.parseItem(GameData.hero.id, model.item, true);
				
				if (i != null)
				{
					// Server time divided by 1000, plus 5: a serverTimeL of 120000 gives 125.
					GameData.notificationData.draculaTime = GameCore.LogicSession.serverTimeL/1000L + 5L;
					GameData.notificationData.draculaInProgress = true;
				}
			}
		}
	
		private void handleSellPrice(NetworkEventResponse evt)
		{
		}
		
		private void handleSellFail(NetworkEventResponse evt, string msg, eErrors code)
		{
		}
		
		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			eErrors errorCode = getErrorCode(evt);
			// Errors that SpecialOfferHandler recognizes end here, with its own warning.
			if (SpecialOfferHandler.HandleSOError(errorCode))
				return true;

			// A price query for an unsellable item fails quietly. Graveyard time errors are also
			// never shown.
			if (subCmd == SHOP_SELL_PRICE)
			{
				if (errorCode == eErrors.SHOP_CANT_BE_SOLD)
				{
					return true;
				}
			}
			
			if (errorCode != eErrors.SHOP_GRAVEYARD_INVALID_TIME)
				showError(evt);
			
			return true;
		}
		
	}

}
