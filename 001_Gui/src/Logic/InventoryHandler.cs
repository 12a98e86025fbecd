/*
 * Handles the inventory family of server responses: item lists, moves, drops, use, slot purchases,
 * repacking, weapon charging and use rerolls, plus failure replies for five commands. Success
 * handlers decode a protocol model, update GameData and HeroInventory, then notify the hero with
 * the INVENTORY flag so inventory views refresh. Several handlers also clear the drag image left
 * by an item drag. The static instance field and the static intoxication flag are shared state,
 * and the public showIntoxication can be called again later. Use results can queue a present form
 * and open a grammy form, and failures show localized warnings.
 */
using System;

using Common;
using static Logic.GameEnum;
using Gui;
using Logic.ProtocolModels;
namespace Logic
{
	public class InventoryHandler : AbstractHandler
	{
		/// <summary>
		/// Set by the constructor, so it holds the most recently constructed handler.
		/// </summary>
		public static InventoryHandler instance = null;

		public const string INVENTORY_INFO = "list";
		public const string ITEM_MOVE = "mvx";
		public const string ITEM_DROP = "drop";
		public const string ITEM_USE = "use";
		public const string BUY_SLOT = "buyslot";
		public const string BUY_BATTLE_SLOT = "bbs";
		public const string SLOT_COST = "slotcost";
		public const string ITEM_REPACK = "repack";
		public const string CHARGE_WEAPON = "charge";
		public const string GET_USE_REROLL = "gur";
		/// <summary>
		/// Values count up from INV_OK = 0, so DRESS_ERR_NOT_UNIQUE is 5, DRESS_ERR_MAX_LIMIT is 6
		/// and SWAP_ERR_STUDIO_DIFF_TYPE is 13. Integer error codes are cast straight to this enum,
		/// so reordering members changes their meaning.
		/// </summary>
		enum ErrorCodes
		{
			INV_OK = 0,
			DRESS_ERR_LEVEL = 1,
			DRESS_ERR_CLASS,
			DRESS_ERR_SEX,
			DRESS_ERR_ITEM_REQ,
			DRESS_ERR_NOT_UNIQUE,
			DRESS_ERR_MAX_LIMIT,
			DRESS_ERR_CANT_DRESS,
			DRESS_ERR_ON_AUCTION,
			DRESS_ERR_INVALID_ITEM,
			DRESS_ERR_WAIT_ITEM,

			// Ошибки свапа
			SWAP_ERR_SAME,
			DRESS_ERR_CANT_SWAP,	// Инвалид на одну из сторон свапа
			SWAP_ERR_STUDIO_DIFF_TYPE	// Стартовые предметы студии разных типов
		}

		/// <summary>
		/// Set from each use result and cleared only once the message is shown, so a message held
		/// back while buffs are locked survives until a later showIntoxication call.
		/// </summary>
		private static bool _needShowIntoxication = false;

		public InventoryHandler(Network.NetworkClient client)
			: base(client)
		{
			instance = this;
			_registerHandler(INVENTORY_INFO, _handleItems);
			_registerHandler(ITEM_DROP, _handleDrop);
			_registerHandler(ITEM_USE, _handleUse);
			_registerHandler(BUY_SLOT, _handleBuySlot);
			_registerHandler(BUY_BATTLE_SLOT, _handleBuyBattleSlot);
			_registerHandler(SLOT_COST, _handleSlotCost);
			_registerHandler(ITEM_REPACK, _handleRepack);
			_registerHandler(ITEM_MOVE, _handleMove);
			_registerHandler(GET_USE_REROLL, _handleGetUseReroll);
			_registerHandler(CHARGE_WEAPON, _handleChargeWeapon);

			// Only these five commands get dedicated failure handlers.
			_registerFailHandler(INVENTORY_INFO, handleItemsFail);
			_registerFailHandler(ITEM_DROP, handleDropFail);
			_registerFailHandler(ITEM_USE, handleUseFail);
			_registerFailHandler(BUY_SLOT, handleBuySlotFail);
			_registerFailHandler(ITEM_MOVE, handleMoveFail);
		}

		private void _handleGetUseReroll(NetworkEventResponse evt)
		{
			var command = evt.GetModel<UseRerollResponseProtocolModel>();
			if (command == null || command.itemId <= 0)
				return;

			// Ищем предмет
			Item item = GameData.findItem(command.itemId, GameData.hero.id);
			if (item != null)
			{
				GameCore.NetworkClient.SendQuery("inv.use", new InventoryUseItemRequestProtocolModel { itemId = item.id }, true, 15.0);
			}
		}

		private void _handleItems(NetworkEventResponse evt)
		{
			// Проверка данных
			var command = evt.GetModel<InventoryListResponseProtocolModel>();
			if (command == null)
			{
				Log.e("Unknown type of protocol data");
				return;
			}

			// A null hero from initInventory skips all follow-up work, including the notify.
			HeroData hero = GameData.initInventory(command.heroId, command.items);
			if (hero != null)
			{
				// Prices and the follow-up queries apply only to the player's own hero; other
				// heroes' inventories just get the notify below.
				if (command.heroId == GameData.hero.id)
				{
					GameData.invSlotPrice = command.backpackSlotPrice;
					GameData.battleSlotPrice = command.battleSlotPrice;

					// points.price is requested only once points data is initialized, while
					// get.grh is requested on every own-inventory list.
					if (GameData.isPointsDataInited())
						_client.SendQuery("points.price", null);

					_client.SendQuery("get.grh", null);

					HeroInventory.updateSelfInventory();
				}
				hero.notify((int)AbstractData.NotifyFlags.INVENTORY);
			}
		}

		private void _handleMove(NetworkEventResponse evt)
		{
			// The drag image is cleared before the model is read, so it disappears even when the
			// response carries no data.
			ItemSlotWidget.ClearDragImage();

			// Проверка данных
			var command = evt.GetModel<InventoryMoveExItemResponseProtocolModel>();
			if (command == null)
			{
				return;
			}
		}

		private void _handleDrop(NetworkEventResponse evt)
		{
			ItemSlotWidget.ClearDragImage();

			// Проверка данных
			var command = evt.GetModel<InventoryDropItemResponseProtocolModel>();
			if (command == null)
				return;

			// itemId is nullable, so a null id fails the > 0 test and the drop is ignored.
			if (command.itemId > 0)
			{
				// removeSelfItem returns the removed item; null means nothing was removed, and
				// then no refresh is done.
				Item item = GameData.removeSelfItem(command.itemId.GetValueOrDefault(), true);
				if (item != null)
				{
					HeroInventory.updateSelfInventory();
					GameData.hero.notify((int)AbstractData.NotifyFlags.INVENTORY);
					
					// Если выкинули фб - то обновляем список
					if (item.fbr)
					{
						_client.SendQuery("update.flist", null, true);
					}
				}
			}
		}

		private void _handleUse(NetworkEventResponse evt)
		{
			_handleUseCommon(evt);
		}

		public static void showIntoxication()
		{
			// When buffs are locked the flag stays set, so the message is postponed rather than
			// lost.
			if (!_needShowIntoxication || ItemsFlyHelper.isUpdateBuffsLocked)
				return;

			var message = MessageForm.Error("STUDIO_INTOXICATION_TEXT", "STUDIO_INTOXICATION_TITLE");
			message.changeMessageFontSize(6);

			// Clearing the flag after showing means each toxic use result produces at most one
			// message.
			_needShowIntoxication = false;
		}

		private void _handleUseCommon(NetworkEventResponse evt)
		{
			ItemSlotWidget.ClearDragImage();
			HeroInventory.highlightAll(false);

			// Проверка данных
			var result = new UseResultData();
			var cmd = evt.GetModel<UseResultProtocolModel>();
			// result is filled first because the toxic flag, the highlights, the inventory update
			// and the forms below all read from it.
			result.parse(cmd, false, true, false);
			// Each use overwrites the flag, so a non-toxic use also cancels a pending intoxication
			// message.
			_needShowIntoxication = result.toxic;

			showIntoxication();

			// All slots were un-highlighted above; now the used item and, when present, the key
			// item are highlighted.
			HeroInventory.highlightItemAll(result.src);
			if (result.key != null)
				HeroInventory.highlightItemAll(result.key);

			// The local inventory is changed here only when checkHeroChangeFlags returns false for
			// "inv"; otherwise HeroInventory.handleUse is not called.
			bool invChanged = !ChangedHandler.checkHeroChangeFlags(evt, "inv");
			if (invChanged)
			{
				HeroInventory.handleUse(result);				
				GameData.hero.notify((int)AbstractData.NotifyFlags.INVENTORY);
			}

			// When the result has no source item, the prototype is looked up by result.protoId
			// instead.
			ItemProto proto = result.src != null ? result.src.proto : GameData.getItemProto(result.protoId);
			if (proto != null)
			{
				if (proto.type == eItems.ITEM_PRESENT || proto.type == eItems.ITEM_PANDORA_BOX)
				{
					// Presents and Pandora boxes show their contents through GameData.waitingCall.
					// The lambda captures result, and a result with a reroll opens the reroll
					// variant.
					GameData.waitingCall(() =>
					{
						if (result.hasReroll())
						{
							PresentForm.showWithReroll(result);
						}
						else
						{
							PresentForm.show(result);
						}
					});
				}
			}

			if (result.grammy != null)
			{
				// Checks grammy keys 1 through 4 and opens at most one GrammyForm. For example,
				// with grammy[1] = 0 and grammy[2] = 3, the form is spawned at key 2 and the loop
				// breaks, so keys 3 and 4 are never checked.
				for (int i = 0; i < 4; i++)
				{
					int key = i + 1;
					if (result.grammy[key] > 0)
					{
						var grammyForm = Widget.Spawn<GrammyForm>();
						grammyForm.SetResultData(result);
						break;
					}
				}
			}
		}

		private void _handleBuySlot(NetworkEventResponse evt)
		{
			var command = evt.GetModel<InventoryBuySlotResponseProtocolModel>();

			// The slot count and price from the response replace the local values; then views are
			// notified and the purchase is logged.
			GameData.hero.slots = command.slot;
			GameData.invSlotPrice = command.price;
			GameData.hero.notify((int)AbstractData.NotifyFlags.INVENTORY);

			Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", String.Format(Statistics.VirtualGoods.InventorySlot));
		}

		private void _handleBuyBattleSlot(NetworkEventResponse evt)
		{
			var command = evt.GetModel<InventoryBuyBattleSlotResponseProtocolModel>();

			// Same flow as _handleBuySlot, but for battle slots, which are stored in hero.bts and
			// battleSlotPrice.
			GameData.hero.bts = command.slot;
			GameData.battleSlotPrice = command.price;
			GameData.hero.notify((int)AbstractData.NotifyFlags.INVENTORY);

			Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", String.Format(Statistics.VirtualGoods.BattleSlot));
		}

		private void _handleSlotCost(NetworkEventResponse evt)
		{
		}
		
		private void _handleRepack(NetworkEventResponse evt)
		{
			_handleRepackCommon(evt);
		}

		private void _handleChargeWeapon(NetworkEventResponse evt)
		{
			var command = evt.GetModel<InventoryChargeResponseProtocolModel>();

			// Without weapon data nothing is applied, not even the charge item.
			if (command.item == null)
			{
				return;
			}

			if (command.chargeItem != null)
			{
				// The charge item is parsed into the own hero's data before the weapon is updated.
				// Inventory views are refreshed only if parsing produced an item.
				Item chargeItem = GameData.parseItem(GameData.hero.id, command.chargeItem, true);
				if (chargeItem != null)
				{
					HeroInventory.updateSelfInventory();
					GameData.hero.notify((int)AbstractData.NotifyFlags.INVENTORY);
				}
			}

			// The as cast yields null when the found item is not a Weapon, so a non-weapon is left
			// unchanged.
			var weapon = GameData.hero.findItem(command.item.id) as Weapon;
			if (weapon != null)
			{
				weapon.parse(command.item, true);
			}
		}

		private void _handleRepackCommon(NetworkEventResponse evt)
		{
			// Same gate as in _handleUseCommon: the repack is applied locally only when
			// checkHeroChangeFlags returns false.
			bool invChanged = !ChangedHandler.checkHeroChangeFlags(evt, "inv");
			if (invChanged)
			{
				var command = evt.GetModel<InventoryRepackItemResponseProtocolModel>();

				// Missing fields fall back to 0 or false through GetValueOrDefault before they
				// reach HeroInventory.handleRepack.
				int itemId = command.itemId.GetValueOrDefault();
				int toSlot = command.slotTo.GetValueOrDefault();
				long expTime = command.expirationTime.GetValueOrDefault();
				bool isItemOn = command.isItemOn.GetValueOrDefault();
				HeroInventory.handleRepack(itemId, toSlot, isItemOn, expTime);
			}
		}

		private void handleItemsFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			Log.e("HandleItemsFail FAILED");
		}

		private void handleDressFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			ItemSlotWidget.ClearDragImage();
			Log.e("HandleDressFail FAILED");

			// The code read from the event is cast to ErrorCodes. Only the amulet-limit and
			// not-unique codes show a warning; any other code is only logged.
			ErrorCodes errCode = (ErrorCodes)getErrorCode(evt);
			if (errCode == ErrorCodes.DRESS_ERR_MAX_LIMIT)
			{
				MessageForm.Warning("ERR_DRESS_AMULET_LIMIT");
			}
			else if (errCode == ErrorCodes.DRESS_ERR_NOT_UNIQUE)
			{
				MessageForm.Warning("ERR_DRESS_NOT_UNIQUE");
			}
		}

		private void handleTakeOffFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			ItemSlotWidget.ClearDragImage();
			Log.e("HandleTakeOffFail FAILED");
		}

		private void handleSwapFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			ItemSlotWidget.ClearDragImage();
			Log.e("HandleSwapFail FAILED");

			ErrorCodes errCode = (ErrorCodes)getErrorCode(evt);
			if (errCode == ErrorCodes.DRESS_ERR_MAX_LIMIT)
			{
				MessageForm.Warning("ERR_DRESS_AMULET_LIMIT");
			}
			else if (errCode == ErrorCodes.DRESS_ERR_NOT_UNIQUE)
			{
				MessageForm.Warning("ERR_DRESS_NOT_UNIQUE");
			}
		}
		
		private void handleMoveFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			ItemSlotWidget.ClearDragImage();
			// The warning text is the error tag for the failure code.
			MessageForm.Warning(Strings.GetErrorTag(code));
		}

		private void handleDropFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			ItemSlotWidget.ClearDragImage();
			MessageForm.Warning(Strings.GetErrorTag(code));
		}

		private void handleUseFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			HeroInventory.highlightAll(false);
			// A too-early open shows the time from the failure model in the message; when there is
			// no model, time stays 0.
			if (code == eErrors.INVENTORY_OPEN_TOO_EARLY)
			{
				long time = 0L;
				// Проверка данных
				var command = evt.GetModel<InventoryNotifyFailResponseProtocolModel>();
				if (command != null)
					time = command.time;

				MessageForm.Warning(Strings.GetErrorText(code, TextHelper.formatDate(LogicSession.UnixTimeToDateTime(time))));
			}
			else
			{
				showError(code);
			}
			Log.e("HandleUseFail FAILED");
		}

		private void handleBuySlotFail(NetworkEventResponse evt, string msg, eErrors code)
		{
			// A lack of stars opens the buy-stars prompt; every other code shows a generic error
			// by code.
			if (code == eErrors.SHOP_NOT_ENOUGHT_STARS)
			{
				MessageForm.BuyStars("SHOP_NOT_ENOUGHT_STARS");
			}
			else
			{
				MessageForm.ErrorByCode(code);
			}
			Log.e("handleBuySlotFail FAILED");
		}
	}
}
