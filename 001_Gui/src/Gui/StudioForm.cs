/*
 * Drives the studio screen for one hero. It binds its child widgets by id and spawns a hidden hero
 * figure. On each OnUpdateData it refreshes the figure, stats, inventory, abilities and info panel
 * from _heroData. While the form is open it follows the server time event, and for the player's
 * own hero it sends queries when an item expires, when a Pandora box nears expiry and when the
 * toxic timer is due. Static helpers spawn or find the open instance, and the two lock methods
 * freeze stats, inventory, buffs, actions and room items, then refresh the stats on unlock.
 */
using UnityEngine;

using System;

using Logic;
using Logic.ProtocolModels;
using static GameCore;

namespace Gui
{
    public sealed class StudioForm : MainForm, IItemsFlyForm
    {
        /// <summary>
        /// Tag shared by the tab button and the content page; used at construction and again
        /// whenever lockUpdateInventory locks, so button and page stay in agreement.
        /// </summary>
        const string INVENTORY_TAB_TAG = "inventory";

        [BindWidget("tabs")]
        ButtonGroupWidget _tabs;

        [BindWidget("tabs_content")]
        SwitchWidget _tabsContent;

        [BindWidget("hero_stats")]
        HeroAttributesWidget _heroStats;
		[BindWidget("hero_area")]
        Widget _heroWidgetArea;

		[BindWidget("hero_buffs")]
        BuffPanelWidget _buffsPanel;

        [BindWidget("abilities_widget")]
        AbilitiesWidget _abilitiesWidget;

        [BindWidget("hero_info")]
        InfoWidget _heroInfo;

        [BindWidget("button_training")]
        GymButtonWidget _gymButton;

        [BindWidget("hero_inventory")]
        InventoryWidget _inventory;

        [BindWidget("@studio_actions_panel")]
        Gui.Studio.ActionsPanelWidget _actionsPanel;

        [BindWidget("ads_currencies")]
        AdsPanelWidget _ads_currencies;

        [BindWidget("inventory_deselector")]
        TouchAreaWidget _inventoryDeselector;

        HeroWidget _heroWidget;

        /// <summary>
        /// While true, _UpdateHeroAttributes returns at once; both lock methods set it.
        /// </summary>
        bool _lockUpdateAttributes;
        /// <summary>
        /// Only read by lockUpdateInventory to ignore repeated calls with the same value.
        /// </summary>
        bool _lockUpdateInventory;

        public StudioForm()
        {
        }

        /// <summary>
        /// Static, so it is shared across form instances: it remembers the last look given to the
        /// figure so _UpdateHeroWidget can skip unpacking an unchanged look. ResetOwnData clears it
        /// so the next update rebuilds the figure.
        /// </summary>
        private static HeroLook _currLook = new HeroLook();

        /// <summary>
        /// Static so setNewTicket can record a ticket while no studio form is open;
        /// checkForNewTickets consumes it later.
        /// </summary>
        private static bool _newTicket = false;
        public override void ResetOwnData()
        {
            base.ResetOwnData();
            if(_currLook != null)
            {
                _currLook.clearLook();
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("StudioForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Each ButtonWidget child of the tab group switches the content page to that button's
            // Tag.
            if(_tabs != null)
            {
                foreach(var child in _tabs.ChildList)
                {
                    if(child is ButtonWidget)
                        (child as ButtonWidget).pressed += _HandleTabPress;
                }
            }

            // The figure starts hidden; _UpdateHeroWidget shows it once the hero data unpacks.
            RespawnHeroWidget();

            if(_gymButton != null)
                _gymButton.pressed += (ButtonWidget button) =>
                {
                    _HandleGymButtonPress(button);
                };

            if(_inventoryDeselector != null)
                _inventoryDeselector.touched += (area) => { _clearInventorySelection(area.LastTouchPos); };

            _tabs.PressedButtonTag = INVENTORY_TAB_TAG;
            _tabsContent.Switch(INVENTORY_TAB_TAG);

            _UpdateHeroAttributes();

            _inventory.onSelectItem = _onSelectInventoryItem;

            // Removed again in _OnDestroy; without that, the static event would keep calling into
            // a destroyed form.
            Logic.LogicSession.serverTimeEvent += _OnServerTime;

            Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Studio);
        }

        protected override void _OnDestroyed()
        {
            base._OnDestroyed();

            // Releases the buffs-panel lock held through ItemsFlyHelper and clears the studio
            // notification badges.
            ItemsFlyHelper.lockUpdateBuffsPanel(null, false, false);

            GameData.notificationData.clearNotification("mail");
            GameData.notificationData.clearNotification("gift");
            GameData.notificationData.clearNotification("pandora");
            GameData.notificationData.clearNotification("ticket");
            GameData.notificationData.clearNotification("training");
            GameData.notificationData.clearNotification("daylyxp");
        }

        /// <summary>
        /// The restore action captures the hero data, not the form, so going back spawns a fresh
        /// StudioForm that shows the same hero.
        /// </summary>
        protected override History.RestoreAction Store()
        {
            var data = _heroData;

            return new History.RestoreAction(() =>
            {
                StudioForm form = Spawn<StudioForm>();
                form.SetHeroData(data);
                return true;
            });
        }

        /// <summary>
        /// Each updater below returns early when its widget is unbound.
        /// </summary>
        public override void OnUpdateData()
        {
            base.OnUpdateData();

            checkForNewTickets();

            _UpdateHeroWidget();
            _UpdateHeroAttributes();
            _UpdateInvenory();
            _UpdateAbilities();
            _UpdateHeroInfo();
        }
		
        void _HandleTabPress(ButtonWidget button)
        {
            _tabsContent.Switch(button.Tag);
        }

        void _HandleGymButtonPress(ButtonWidget button)
        {
            openGym();
        }

        public void openGym()
        {
			Spawn<GymForm>();
        }

        public void openBar()
        {
            Spawn<BuffShopForm>();
        }
		
		public void InitStats()
		{
            // Unlike _UpdateHeroAttributes, this reads the stored actual stats of the player's
            // hero instead of _heroData, and passes false as the second flag.
            HeroBase heroBase = GameData.storedHeroData.heroActual;
            // средние характеристики
            int averageLevelPoints = GameData.getAverageTotalPoints(GameData.storedHeroData.level);

            _heroStats.SetValues(heroBase, averageLevelPoints, !IsOther, false, false);
        }

        protected override void _OnDestroy()
        {
            Logic.LogicSession.serverTimeEvent -= _OnServerTime;
            base._OnDestroy();
        }

        /// <summary>
        /// Runs on every server time tick, for the player's own initialized hero only. Because the
        /// loop breaks after its first query, at most one inventory query goes out per tick.
        /// </summary>
        void _OnServerTime(DateTime time)
        {
            long time_ms = (long)Logic.LogicSession.DateTimeToUnixTime(time);

            if(_heroData != null && _heroData.isInited() && !IsOther)
            {
                if(_heroData.items != null)
                {
                    foreach(Item item in _heroData.items)
                    {
                        if(item != null)
                        {
                            // The first expired item sends a single inv.expired query, and its ex
                            // is zeroed locally at the same time.
                            if(item.isExpired(time_ms))
                            {
                                item.ex = 0;

                                NetworkClient.SendQuery("inv.expired", null, false);
                                break;
                            }
                            else if(item.isPandora())
                            {
                                PandoraBox box = item as PandoraBox;

                                if(box != null)
                                {
                                    // rtm is in seconds: a box counts as about to expire if it
                                    // would be expired rtm seconds from now, e.g. rtm 300 tests
                                    // time_ms + 300000. exa marks the warning as sent, so
                                    // inv.willexp goes out once per box.
                                    if(!item.exa && item.isExpired(time_ms + box.rtm * 1000))
                                    {
                                        item.exa = true;

                                        NetworkClient.SendQuery("inv.willexp", null, false);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if(_heroData.toxic > 0)
                {
                    // txtm is in seconds, scaled to ms in long (a Unix time in ms overflows an
                    // int). With txtm = 1000 the query is sent once now reaches 1,001,000 ms, and
                    // txtm becomes now plus 60 s, so at most one toxic update per minute.
                    if(((long)_heroData.txtm + 1) * 1000 <= time_ms)
                    {
                        _heroData.txtm = (int)(time_ms / 1000) + 60;
                        NetworkClient.SendQuery("update.toxic", null, false);
                    }
                }

                // Buff checks run on every tick for the own hero, apart from the item and toxic
                // checks.
                NotificationData.checkBuffs(_heroData, time_ms);
            }
        }

        private void _UpdateInvenory()
        {
            if(_inventory == null)
                return;

            _inventory.SetHero(_heroData);
            _inventory.UpdateItems();

            // Drag and highlight handlers are attached again to the studio, backpack and battle
            // slots after every item update.
            _inventory.SubscribeStudioSlots(_inventory.handleSlotDrag, HeroInventory.highlightAvailable);
            _inventory.SubscribeBackPackSlots(_inventory.handleSlotDrag, HeroInventory.highlightAvailable);
            _inventory.SubscribeBattleSlots(_inventory.handleSlotDrag, HeroInventory.highlightAvailable);
        }

        private void _UpdateAbilities()
        {
            if(_abilitiesWidget == null) 
                return;

            _abilitiesWidget.SetHero(_heroData);
            _abilitiesWidget.UpdateAbilities();
        }

        private void _UpdateHeroInfo()
        {
            if(_heroInfo != null)
            {
                _heroInfo.SetHero(_heroData);
                _heroInfo.UpdateInfo();
            }

            if(_gymButton != null)
            {
                _gymButton.Visible = !IsOther;

                if(_gymButton.Visible)
                {
                    PointsData req_points = GameData.getPointsData(PointsData.PointsType.TYPE_MONEY);

                    // The button animates only if money is strictly above the cost, e.g. cost 100
                    // with money 100 stays still.
                    if(req_points != null && _heroData != null)
                        _gymButton.SwitchAnim(req_points.cost < _heroData.money);
                }
            }

            // The ad currency panel shows only for the own hero with a positive wcoins balance.
            bool showCurrency = _heroData.wcoins > 0;

            if(null != _ads_currencies)
                _ads_currencies.Visible = !IsOther && showCurrency;
        }

        private void _UpdateHeroAttributes()
        {
            if(_heroStats == null || _lockUpdateAttributes)
                return;

            // средние характеристики
            int averageLevelPoints = GameData.getAverageTotalPoints(_heroData.lvl);

            // The level's average total points serve as the baseline; the two flags after it are
            // true only for the own hero.
            _heroStats.SetValues(_heroData, averageLevelPoints, !IsOther, !IsOther, false);
        }

        private void _UpdateHeroWidget()
        {
			if(_heroWidget == null)
				return;

            // An unchanged look returns early. Otherwise the cache is updated before unpacking, so
            // after a failed unpack the figure stays hidden until the look changes.
            if(_currLook != null)
            {
                if(_currLook.isSameLook(_heroData))
                {
                    return;
                }
                else
                {
                    _currLook.setLook(_heroData);
                }
            }

            if(_heroData == null || !_heroData.isInited())
            {
                _heroWidget.Visible = false;
            }
            else
            {
                // The customizer unpacks into its own unitData, which is then handed to the
                // figure; if unpacking fails, the figure is hidden.
                if(GameRender.customizer.unpackUnit(_heroData))
                {
                    _heroWidget.Visible = true;
                    _heroWidget.unitData = GameRender.customizer.unitData;

                    _heroWidget.updateUnitData(true);
                    _heroWidget.HeroObject.playEyesAnim();
                }
                else
                {
                    _heroWidget.Visible = false;
                }
            }
        }

        void _SetHero(int heroId)
        {
            // An unknown id only invalidates the form. For another player's hero, the cached copy
            // is shown at once while get.hero asks for its actual stats and rating event stats.
            HeroData hero = GameData.getHero(heroId, null, true, true, false);

            if(hero == null)
            {
                Invalidate();
            }
            else
            {
                if(hero.id != GameData.hero.id)
                {
                    // Запросить данные о герое
                    var request = new GetHeroRequestProtocolModel();
                    request.heroId = heroId;
                    request.needActual = true;
                    request.needRatingEventStats = true;

                    NetworkClient.SendQuery("get.hero", request);
                }

                SetHeroData(hero);
            }
        }

        /// <summary>
        /// Works with no studio open; the flag then waits for the next OnUpdateData of a studio
        /// form.
        /// </summary>
        public static void setNewTicket(bool newTicket)
        {
            _newTicket = newTicket;

			StudioForm form = Instance();
			if(form != null)
			{
				form.checkForNewTickets();
			}
        }

        private void checkForNewTickets()
        {
            if(_newTicket)
            {
                // The flag is cleared only while the own hero is shown, so it waits while another
                // hero is viewed; the message also needs the conversion flag.
                if(_heroData.id == GameData.hero.id)
                {
					// Show new ticket info
					if(_heroData.checkConversionFlag(Logic.Tutorial.getConversionIdByName("shown_free_t4t2_info")))
					{
						MessageForm.Success("STUDIO_FREE_TICKETS_MSG", "STUDIO_FREE_TICKETS_TITLE");
					}

                    _newTicket = false;
                }
            }
        }

        #region Static
        public static StudioForm Spawn()
        {
            return Spawn<StudioForm>();
        }

        public static StudioForm Spawn(int heroId)
        {
            StudioForm form = Spawn();

            // A failed spawn returns null and skips loading the hero.
            if(form != null)
                form._SetHero(heroId);

            return form;
        }

        public static void InvalidateForm()
        {
            StudioForm form = Instance();

            if(form != null)
            {
                form.Invalidate();
            }
        }

        /// <summary>
        /// Returns null when no StudioForm is open.
        /// </summary>
        public static StudioForm Instance()
        {
            return Query(form => form is StudioForm) as StudioForm;
        }
        #endregion

        /// <summary>
        /// Detaches and destroys the old figure before a new one, sized to the hero area, is
        /// spawned hidden and attached; with no area bound, the old figure is still removed.
        /// </summary>
        public void RespawnHeroWidget()
        {
            if(_heroWidget != null)
            {
                _heroWidget.Detach();
                _heroWidget.Destroy();
            }

            if(_heroWidgetArea == null)
                return;

            Geom2d.Vector heroSize = _heroWidgetArea.Size;
            _heroWidget = Spawn<HeroWidget>(self =>
            {
                self.Rect = new Geom2d.Rect(Geom2d.Vector.Zero, heroSize);
                self.Align = HeroWidget.HeroAlign.CENTER;
                self.Action = "stand";
            });
            // The view rect is the bounding box of the figure's anims child.
            _heroWidget.ViewRect = _heroWidget.HeroObject.GetChildBBox("anims");
			_heroWidget.Visible = false;
            _heroWidget.AttachTo(_heroWidgetArea);
        }

        /// <summary>
        /// A touch clears drag state and highlights only when no drag is running and the point hits
        /// no bag slot and no inventory slot.
        /// </summary>
        private void _clearInventorySelection(Geom2d.Vector touchPos)
        {
            if(ItemSlotWidget.DragStarted)
                return;

            bool canTouch = HeroInventory.canTouchToAnyBagSlot(touchPos);

            if(!canTouch)
                canTouch = _inventory.canTouchToAnySlot(touchPos);

            if(!canTouch)
            {
                ItemSlotWidget.clearDragState();

                HeroInventory.resetHighlight();
            }
        }

        /// <summary>
        /// A selected weapon is shown on the figure by its resource id; any other item, or none,
        /// clears the weapon.
        /// </summary>
        private void _onSelectInventoryItem(Item item)
        {
            if(item == null || item.type != GameEnum.eItems.ITEM_WEAPON)
            {
                _heroWidget.Weapon = string.Empty;
            }
            else
            {
                _heroWidget.Weapon = item.proto.resId;
            }
        }

        public Geom2d.Vector getBuffsGridPosition()
        {
            return _buffsPanel.getBuffsGridCenter();
        }

        /// <summary>
        /// A repeated value does nothing. On unlock the stats are refreshed, and on success the
        /// buffs panel plays its star effect.
        /// </summary>
        public void lockUpdateAttributes(bool lockUpdate, bool success)
        {
            if(_lockUpdateAttributes == lockUpdate)
                return;

            _lockUpdateAttributes = lockUpdate;
            _buffsPanel.LockUpdate = lockUpdate;
            _inventory.lockUpdateInventory(lockUpdate);
            _actionsPanel.lockUse(lockUpdate);

            if(!lockUpdate)
            {
                _UpdateHeroAttributes();
                if(success)
                    _buffsPanel.startStarEffect();
            }
        }

        /// <summary>
        /// The wider lock also sets the attributes flag, forces the inventory tab, blocks tab
        /// touches and locks every room and disks item below the form. Its guard checks only
        /// _lockUpdateInventory, and on unlock the stats refresh before the widgets unlock.
        /// </summary>
        public void lockUpdateInventory(bool lockUpdate)
        {
            if(_lockUpdateInventory == lockUpdate)
                return;

            _lockUpdateAttributes = lockUpdate;
            _lockUpdateInventory = lockUpdate;

            if(!lockUpdate)
            {
                _UpdateHeroAttributes();
            }
            _inventory.lockUpdateInventory(lockUpdate);
            _actionsPanel.lockUse(lockUpdate);			

			if(lockUpdate)
			{
                _tabs.PressedButtonTag = INVENTORY_TAB_TAG;
                _tabsContent.Switch(INVENTORY_TAB_TAG);

                _tabs.UpdateView();
                _tabsContent.UpdateView();
            }

			_tabs.setLockTouch(lockUpdate);

            // StudioRoomItem.lockUpdate invalidates the item on unlock, so its skipped refresh is
            // done again.
            foreach(StudioRoomItem item in SelectDescendantsByType<StudioRoomItem>())
            {
                item.lockUpdate(lockUpdate);
            }

            foreach(StudioDisksItem item in SelectDescendantsByType<StudioDisksItem>())
            {
                item.lockUpdate(lockUpdate);
            }
        }

        public InventoryWidget getInventory()
        {
            return _inventory;
        }
    }
}
