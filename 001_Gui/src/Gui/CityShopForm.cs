/*
 * Runs the city shop screen. Category buttons switch the tab container to a list tab (or to the
 * advert tab, or open the VIP form) and send a server query whose reply fills that list. The
 * hero's inventory is shown alongside it. Dropping an item on the sell slot parks it there, asks
 * the server for a price, and then opens a sell or drop dialog. The sell slot's Item is the state
 * this chain shares, and it is emptied when the dialog closes or the sale is cancelled. A touch
 * that misses every slot clears drag state and highlights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Logic;
using static GameCore;
using Geom2d;
using static Gui.History;
using Gui.TaskQuests;
using Statistics;
using GameEnum = Logic.GameEnum;
using Logic.ProtocolModels;
using Common.Logger;
using Audio;


namespace Gui
{
    /// <summary>
    /// Implements QuestAvatarFormInterface through showQuestAvatar and clickQuestButton, which hand
    /// the work to QuestManager under the SCREEN_SHOP key.
    /// </summary>
    public sealed class CityShopForm : MainForm, QuestAvatarFormInterface
	{
		[BindWidget(name="category_buttons")]
		private Widget _categoryButtons = null;
		
		[BindWidget(name="shop_tabs")]
		private SwitchWidget _tabsContent = null;

		[BindWidget(name="hero_inventory")]
		private InventoryWidget _inventory = null;
		
		[BindWidget(name="sell_slot")]
		private ItemSlotWidget slotToSell = null;
	
		[BindWidget(name="shop_list")]
		private TabShopListBig _shopList = null;

		[BindWidget(name="shop_list_advert")]
		private TabShopAdvert _advertShopList = null;
        
        [BindWidget(name = "qbutton_q18")]
        private Widget _questButton = null;
		
		[BindWidget(name="promo_switch")]
		private SwitchWidget _promoSwitch = null;
		
		[BindWidget(name="inventory_deselector")]
		private TouchAreaWidget _inventoryDeselector = null;
		
        /// <summary>
        /// Starts null and is passed by ref to QuestManager.addTaskQuestButton, which may replace
        /// it.
        /// </summary>
        private List<QuestButtonWidget> _questsPlaces = null;

        /// <summary>
        /// Screen key given to QuestManager to select the task buttons that belong to this form.
        /// </summary>
        public static readonly string SCREEN_SHOP = "Shop";
		/// <summary>
		/// Looked up inside the shop_list tab during _SubscribeOnButtonsEvents. It stays null if
		/// that tab or the group is missing, and SwitchToCategory then skips syncing the pressed
		/// filter.
		/// </summary>
		private ButtonGroupWidget _filterBtns = null;

        /// <summary>
        /// Appended to the vShopOpen log events. With a category the event reads, for example,
        /// vShopOpen:CityShop:Present.
        /// </summary>
        public static readonly string STATISTICS_SHOP_NAME = "CityShop";


        public CityShopForm()
		{
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();

			ApplyProto("CityShopForm");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			// Button wiring reads _categoryButtons, _tabsContent and _advertShopList, so these
			// must be bound by this point.
			_SubscribeOnButtonsEvents();

			// The sell slot reports drag ends through the same handler that _UpdateInvenory gives
			// the inventory slots.
			slotToSell.endDrag += _HandleSlotDrag;
			
			if (_inventoryDeselector != null)
			{
				// Only the touch position is passed on; _clearInventorySelection decides whether
				// the touch missed every slot.
				_inventoryDeselector.touched += (w) => { _clearInventorySelection(w.LastTouchPos); };
			}
			if (_heroData != null)
			{
				_heroData.setConversionFlag(15, true);
			}
			
			// Passing null still creates or refreshes the quest task buttons, because
			// showQuestAvatar never reads its argument.
			showQuestAvatar(null);
			
			_showAdverts(GameData.checkAdvertPromoItems());

            SoundManager.PlayAmbientSound(SoundManager.AmbientType.Shop);
			
            GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME);
        }


		/// <summary>
		/// Shows page "two" of the promo switch when advert promo items exist and page "one"
		/// otherwise. Both back buttons re-run this after returning to the category tab.
		/// </summary>
		private void _showAdverts(bool val)
		{
			if (val)
			{
				_promoSwitch.Switch("two");
			}
			else
			{
				_promoSwitch.Switch("one");
			}
		}
				
		/// <summary>
		/// Rebinds the inventory to the current hero and re-subscribes every slot group to the drag
		/// and highlight handlers. It runs on each OnUpdateData and does nothing if hero_inventory
		/// is not bound.
		/// </summary>
		private void _UpdateInvenory()
		{
			if (_inventory == null)
			{
				return;
			}

			_inventory.SetHero(_heroData);
			_inventory.UpdateItems();

			_inventory.SubscribeStudioSlots(_HandleSlotDrag, _HighlightAvailable);
			_inventory.SubscribeBackPackSlots(_HandleSlotDrag, _HighlightAvailable);
			_inventory.SubscribeBattleSlots(_HandleSlotDrag, _HighlightAvailable);
		}
		
		override public void OnUpdateData()
		{
			base.OnUpdateData();
			
			_UpdateInvenory();
		}
		
		
		/// <summary>
		/// A drop onto the sell slot starts the sale instead of moving the item. Every other drop,
		/// including one with a null end, goes to the inventory's own drag logic. Either way the
		/// sell slot's highlight is switched off because the drag is over.
		/// </summary>
		private void _HandleSlotDrag(ItemSlotWidget from, ItemSlotWidget to)
		{
			if (_inventory != null)
			{
				if (from != null && to != null && to == slotToSell)
				{
					HeroInventory.resetHighlight();
					
					sellItem(from);
				}
				else
				{
					_inventory.handleSlotDrag(from, to);
				}
			}
			
			if (slotToSell != null)
			{
				slotToSell.SetHightLight(false);
			}
		}

		/// <summary>
		/// Ignored while a drag is in progress, so the release that ends a drag is not taken as a
		/// deselect.
		/// </summary>
		private void _clearInventorySelection(Geom2d.Vector touchPos)
		{
			if (ItemSlotWidget.DragStarted)
			{
				return;
			}
			// Hit tests check bag slots, then the sell slot, then every inventory slot, and stop
			// at the first hit. Only a touch outside all of them clears drag state, the drag image
			// and both highlights.
			bool hitTest = HeroInventory.canTouchToAnyBagSlot(touchPos);
			if (!hitTest)
			{
				hitTest = slotToSell.canTouchToSlot(touchPos);
			}
			if (!hitTest)
			{
				hitTest = _inventory.canTouchToAnySlot(touchPos);
			}
			if (!hitTest)
			{
				ItemSlotWidget.clearDragState();
				ItemSlotWidget.ClearDragImage();
				HeroInventory.resetHighlight();
				slotToSell.SetHightLight(false);
			}
		}

		/// <summary>
		/// Given to the inventory as its highlight callback. It marks the slots that accept the
		/// dragged item and lights the sell slot as a drop target.
		/// </summary>
		private void _HighlightAvailable(ItemSlotWidget from)
		{
			HeroInventory.highlightAvailable(from);

			if (slotToSell != null)
			{
				slotToSell.SetHightLight(true);
			}
		}

		private void sellItem(ItemSlotWidget slot)
		{
			Item item = slot.Item;
			// An item with no proto id, no type or a negative slot index is ignored, and the sell
			// slot is left untouched.
			if (item == null || item.protoId <= 0 || item.type <= 0 || item.slot < 0)
				return;
			
			// Parking the item in the sell slot gives the price reply, the dialogs and cancelSell
			// one place to read it from and clear it.
			slotToSell.Item = slot.Item;
			Item itemToSell = slotToSell.Item;
			
			if (itemToSell != null)
			{
				// Quest items get a warning instead of a price query, and onQuestItemSell then
				// empties the sell slot whatever the answer.
				if (itemToSell.type == GameEnum.eItems.ITEM_QUEST)
				{
					MessageForm.Warning("SHOP_SELL_QUEST_ITEM", null, onQuestItemSell);
				}
				else
				{
					// The price query carries only the item id; _OnSellPriceRequest handles the
					// reply.
					ClientMsg msg = NetworkClient.SendQuery("shop.sp", new ShopSellPriceRequestProtocolModel()
						{
							itemId = itemToSell.id
						});
					
					msg.addEventListener(_OnSellPriceRequest);
				}
			}
		}

		
		#region Sell Shop
		
		private void onQuestItemSell(bool result)
		{
			cancelSell();
		}
		

		/// <summary>
		/// A positive price opens the sell dialog. A zero, negative or missing price, or a
		/// SHOP_CANT_BE_SOLD error, opens the drop dialog instead. For example, money 25 calls
		/// askToSell(25) and a null money calls askToDrop. Other errors show a message and empty
		/// the sell slot. The method returns true in every case.
		/// </summary>
		private bool _OnSellPriceRequest(Event evt)
		{
			NetworkQueryEvent networkEvent = evt as NetworkQueryEvent;
			ClientMsg srcClientMsg = evt.owner as ClientMsg;
			ShopSellPriceResponseProtocolModel response = srcClientMsg.GetModel<ShopSellPriceResponseProtocolModel>();
			if (networkEvent != null)
			{
				if (networkEvent.isSuccess)
				{
					if (response != null)
					{
						if (response.money.GetValueOrDefault() <= 0)
						{
							askToDrop();
						}
						else
						{
							askToSell(response.money.GetValueOrDefault());
						}
					}
				}
				else
				{
					eErrors errorCode = srcClientMsg.GetErrorCode();
					if (errorCode == eErrors.SHOP_CANT_BE_SOLD)
					{
						askToDrop();
					}
					else
					{
						MessageForm.ErrorByCode(errorCode, null);
						cancelSell();
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Ending a pending sale only empties the sell slot; nothing is sent to the server.
		/// </summary>
		private void cancelSell()
		{
			if (slotToSell != null)
			{
				slotToSell.Item = null;
			}
		}


		/// <summary>
		/// The quoted price is written onto the item itself, and that item is handed to the
		/// sell-mode dialog. Nothing happens if the sell slot is empty.
		/// </summary>
		public void askToSell(int money)
		{
			if (slotToSell != null)
			{
				Item item  = slotToSell.Item;
				if (item != null)
				{
					item.sell = money;
					
					ShopBuyMessageForm.Show(ShopBuyMessageForm.BuyMode.MODE_SELL, item, _OnSellHide);
				}
			}
		}
		
		/// <summary>
		/// Opens the same dialog in drop mode for items with no positive sell price or that the
		/// server refuses to buy.
		/// </summary>
		public void askToDrop()
		{
			if (slotToSell != null)
			{
				Item item = slotToSell.Item;
				if (item != null)
				{
					ShopBuyMessageForm.Show(ShopBuyMessageForm.BuyMode.MODE_DROP, item, _OnSellHide);
				}
			}
		}

		/// <summary>
		/// Runs when either dialog closes, whatever the result. It clears the drag image and
		/// empties the sell slot so the next drop starts fresh.
		/// </summary>
		private bool _OnSellHide(bool result)
		{
			ItemSlotWidget.ClearDragImage();
			if (slotToSell != null)
			{
				slotToSell.Item = null;
			}

			return true;
		}
		#endregion


		/// <summary>
		/// Only buttons with a non-empty Tag are wired, because OnCategoryButtonPress parses that
		/// tag as a ShopCategoryButtons name. Category buttons are found among all descendants, but
		/// filter buttons only among the filter group's direct children.
		/// </summary>
		private void _SubscribeOnButtonsEvents()
		{
			foreach (ButtonWidget button in _categoryButtons.SelectDescendantsByType<ButtonWidget>())
			{
				if (string.IsNullOrEmpty(button.Tag) == false)
				{
					button.pressed += OnCategoryButtonPress;
				}
			}

			Widget tabList = _tabsContent.FindDescendantByName("shop_list");
			if (tabList != null)
			{
				_filterBtns = tabList.FindDescendantByName("category_filter_buttons") as ButtonGroupWidget;
				if (_filterBtns != null)
				{
					foreach (Widget widget in _filterBtns.ChildList)
					{
						ButtonWidget button = widget as ButtonWidget;
						if (button != null && string.IsNullOrEmpty(button.Tag) == false)
						{
							button.pressed += OnCategoryButtonPress;
						}
					}
				}
				
				// Both back buttons clear their own list, return to the Category tab and re-check
				// the promo page. The promo back button is only looked up when the shop_list tab
				// exists.
				ButtonWidget backFromPromo = _advertShopList.FindDescendantByName("back_from_promo") as ButtonWidget;
				if (backFromPromo != null)
				{
					backFromPromo.pressed += (ButtonWidget w) =>
					{
						_advertShopList.Clear();
						_tabsContent.Switch(ShopTabs.Category.ToString());
						_showAdverts(GameData.checkAdvertPromoItems());
					};
				}
				
				ButtonWidget backBtn = tabList.FindDescendantByName("button_return") as ButtonWidget;
				if (backBtn != null)
				{
					backBtn.pressed += (ButtonWidget w) =>
					{
						_shopList.Clear();
						_tabsContent.Switch(ShopTabs.Category.ToString());
						_showAdverts(GameData.checkAdvertPromoItems());
					};
				}
			}
		}

		/// <summary>
		/// After the base update, availability and price are refreshed on every slot of both the
		/// normal and the advert list.
		/// </summary>
		protected override void _updateHero(HeroData hero)
		{
			base._updateHero(hero);

			if (_shopList != null)
			{
				_shopList.UpdateSlotsState();
			}

			if (_advertShopList != null)
			{
				_advertShopList.UpdateSlotsState();
			}
		}


		/// <summary>
		/// Tag matching ignores case. A tag that names no ShopCategoryButtons value makes
		/// Enum.Parse throw.
		/// </summary>
		public void OnCategoryButtonPress(ButtonWidget button)
		{
			ShopCategoryButtons category = (ShopCategoryButtons)Enum.Parse(typeof(ShopCategoryButtons), button.Tag, true);
			SwitchToCategory(category);
		}

		/// <summary>
		/// Vip opens a separate form and returns without switching tabs, querying or logging. For
		/// other categories the tab is switched before SendRequest, because SendRequest finds the
		/// list by tab tag and drops replies that arrive while the Category tab is active.
		/// </summary>
		public void SwitchToCategory(ShopCategoryButtons category)
		{
			if (category == ShopCategoryButtons.Vip)
			{
				Widget.Spawn<VIPForm>();
				return;
			}
			_tabsContent.Switch(_GetCategoryTab(category).ToString());
			if (_filterBtns != null)
			{
				_filterBtns.PressedButtonTag = category.ToString();
			}
			
			SendRequest(category);
            GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME + ":" + category);
		}
		

		/// <summary>
		/// AdvertBtn maps to the Advert tab, and every other category shares ListBig.
		/// </summary>
		private ShopTabs _GetCategoryTab(ShopCategoryButtons category)
		{
			ShopTabs tab = ShopTabs.ListBig;
			switch (category)
			{
			case ShopCategoryButtons.AdvertBtn:
				tab = ShopTabs.Advert;
				break;
			default:
				break;
			}

			return tab;
		}

		/// <summary>
		/// Finds the tab whose Tag equals the category's tab name and clears it if it is a
		/// ShopList. AdvertBtn then queries promo.items and Present queries promo.presents, both
		/// without a payload. Any other category queries shop.list with its numeric enum value as
		/// type and filter 1. For example, Present clears ListBig and sends promo.presents.
		/// </summary>
		private void SendRequest(ShopCategoryButtons shopType)
		{
			Widget showed = _tabsContent.FindDescendant<Widget>(delegate(Widget w) {
				if (w != null && w.Tag != null && w.Tag.ToString() == _GetCategoryTab(shopType).ToString())
				{
					return true;
				}
				return false;
			});
			ShopList shopList = null;
			if (showed != null)
			{
				shopList = showed as ShopList;
				if (shopList != null)
				{
					shopList.Clear();
				}
			}


			string protocol;
			AbstractData data = null;
			bool isPromo = false;
			if (shopType == ShopCategoryButtons.AdvertBtn)
			{
				protocol = "promo.items";
				isPromo = true;
			}
			else if (shopType == ShopCategoryButtons.Present)
			{
				protocol = "promo.presents";
			}
			else
			{
				protocol = "shop.list";
				data = new ShopListRequestProtocolModel()
					{
						type = (sbyte)shopType,
						filter = 1
					};
			}
			
			ClientMsg msg = NetworkClient.SendQuery(protocol, data);
			if (msg != null)
			{
				// The reply fills the list captured above only if the Category tab is not active
				// by then. Promo replies are read as the promo items model, and all others as the
				// shop list model.
				msg.addEventListener((Event evt) => {
					if (shopList != null)
					{
						if (_tabsContent.ActiveTag != ShopTabs.Category.ToString())
						{
							if (isPromo)
							{
								shopList.ParseItems(msg.GetModel<PromoEventListItemsResponseProtocolModel>(), isPromo);
							}
							else
							{
								shopList.ParseItems(msg.GetModel<ShopListResponseProtocolModel>(), isPromo);
							}
						}
					}
					return true;
				});
			}
		}

		
		/// <summary>
		/// True when any promo event in GameData has items set; false when there is no promo list.
		/// </summary>
		private bool checkAdvertPromo()
		{
			if (GameData.PromoEventList == null)
			{
				return false;
			}
			foreach (PromoEventData promo in GameData.PromoEventList.Value)
			{
				if (promo.items)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The restore action spawns a new form, so no tab or category state carries over.
		/// </summary>
		protected override RestoreAction Store()
		{
			return new RestoreAction(() =>
				{
					Widget.Spawn<CityShopForm>();

					return true;
				}
			);
		}
		
		
		/// <summary>
		/// A quest button is added only when QuestManager reports that the shop screen needs one
		/// for this button name. The task buttons are refreshed in either case.
		/// </summary>
		public void showQuestAvatar(QuestAvatar questAvatar)
		{
			if (QuestManager.needCreateTaskButton(CityShopForm.SCREEN_SHOP, this._questButton.Name,  this._questsPlaces))
			{
				QuestManager.addTaskQuestButton(this._questButton, ref this._questsPlaces, null);
			}
			
			QuestManager.updateTaskQuestButtonsOnForm(this._questsPlaces, CityShopForm.SCREEN_SHOP);
		}

		public void clickQuestButton(TaskQuestData questData)
		{
			QuestManager.doClickTaskQuestButton(questData, this._questsPlaces);
		}
	}
}
