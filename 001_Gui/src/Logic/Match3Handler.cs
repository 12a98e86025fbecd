/*
 * Handles the match-3 music box commands: start, finish, shop list and purchase. Start and finish
 * store the next game time from the response in notificationData. Finish may also set exchange
 * coins and grant an item. Shop and buy results reach MusBoxForm only while that form exists.
 * handleFail reports errors itself and returns true for every failure.
 */
using System;
using System.Collections.Generic;

using Logic.ProtocolModels;

namespace Logic
{
	class Match3Handler : AbstractHandler
	{
		public const string SUB_CONFIG = "cfg";
		public const string SUB_START = "strt";
		public const string SUB_FINISH = "fnsh";
		public const string SUB_SHOP_LIST = "shop";
		public const string SUB_BUY = "buy";
		public const string SUB_EXCHANGE = "exch";

		public Match3Handler(Network.NetworkClient client)
			: base(client)
		{
			_registerHandler(SUB_CONFIG, handleConfig);
			_registerHandler(SUB_START, handleStart);
			_registerHandler(SUB_FINISH, handleFinish);
			_registerHandler(SUB_SHOP_LIST, handleShop);
			_registerHandler(SUB_BUY, handleBuy);
			_registerHandler(SUB_EXCHANGE, handleExchange);
		}

		#region Handlers
		private void handleConfig(NetworkEventResponse evt)
		{
		}

		private void handleStart(NetworkEventResponse evt)
		{
			var command = evt.GetModel<Match3StartResponseProtocolModel>();
			if (command != null)
			{
				GameData.notificationData.musboxGameTime = command.next;
			}
		}

		private void handleFinish(NetworkEventResponse evt)
		{
			var command = evt.GetModel<Match3FinishResponseProtocolModel>();
			if (command != null)
			{
				GameData.notificationData.musboxGameTime = command.next;

				// Coins are set on the form only when positive, while handleBuy writes the value
				// from the response whatever it is.
				if (command.exchange > 0)
				{
					var form = Gui.MusBoxForm.Get();
					if (form != null)
					{
						form.CoinsExchange = command.exchange;
					}
				}
				if (command.item != null)
				{
					// The rewarded item is parsed into the own hero's inventory. The form shows it
					// only when parsing returned an item, but the inventory is refreshed either
					// way.
					var item = GameData.parseItem(GameData.hero.id, command.item, true);
					if (item != null)
					{
						Gui.MusBoxForm.setItemToShow(item);
					}

					HeroInventory.updateSelfInventory();
					GameData.hero.notify((int)AbstractData.NotifyFlags.INVENTORY);
				}
			}
		}

		private void handleShop(NetworkEventResponse evt)
		{
			var command = evt.GetModel<Match3ShopResponseProtocolModel>();
			if (command != null)
			{
				var shopItems = command.items;
				var shopList = new List<AbstractData>();
				// A null or empty item list still reaches the form, as an empty list.
				if (shopItems != null && shopItems.Count > 0)
				{
					foreach (var item in shopItems)
					{
						var data = new MusBoxShopData();
						data.parse(item);
						shopList.Add(data);
					}
				}

				var form = Gui.MusBoxForm.Get();
				if (form != null)
				{
					form.ParseShopItems(shopList);
				}
			}
		}

		private void handleBuy(NetworkEventResponse evt)
		{
			var command = evt.GetModel<Match3BuyResponseProtocolModel>();
			if (command != null)
			{
				var form = Gui.MusBoxForm.Get();
				if (form != null)
				{
					form.CoinsExchange = command.exchange;
				}
			}
		}

		private void handleExchange(NetworkEventResponse evt)
		{
		}
		#endregion

		#region Handler overrides
		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			// Иногда refused прилетает на провайдера игры
			// не отображаем ошибку
			if (!base.handleFail(cmd, subCmd, evt))
				showError(evt);

			return true;
		}
		#endregion
	}
}
