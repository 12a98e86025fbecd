/*
 * Runs the laboratory screen, where the player drops an inventory item into an upgrade slot and
 * then upgrades or repairs it, either for money (the free master) or for money and stars (the paid
 * master). Dropping an item calls _putToUpgrade, which sends an "iup.inf" query. The public
 * methods parseUpgradeItem, setUpgradeCost, initUpgradeMask, initRepairItemPrice, setFullUpgrade
 * and setCantUpgrade then fill in the preview items, the prices and the selectable upgrade dots. A
 * master button sends "iup.item" or "iup.rep" and locks input. showUpgradeEffect or repairItem
 * stores the result in the _lastUpgrade fields and starts the LabArea animation. The area's end
 * and finished events show the result, apply the stored data, unlock input and request fresh
 * upgrade info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
    /// <summary>
    /// Besides the lab screen it exposes buffs-grid, inventory and quest-button hooks through its
    /// public methods near the end.
    /// </summary>
    public sealed class LabForm : MainForm, IItemsFlyForm, TaskQuests.QuestAvatarFormInterface
    {

        /// <summary>
        /// Screen key passed to QuestManager when creating and refreshing the task quest buttons in
        /// showQuestAvatar.
        /// </summary>
        public static readonly String SCREEN_LAB = "Lab";

        /// <summary>
        /// Appended to "vShopOpen:" for the statistics event fired when the form is constructed.
        /// </summary>
        public static readonly String STATISTICS_SHOP_NAME = "Laboratory";

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            // Applies the "LabForm" layout prototype after the base hierarchy has been built.
            ApplyProto("LabForm");
        }

        /// <summary>
        /// Packed 0xRRGGBB values passed to FormattedText.getColored for hint texts; setFullUpgrade
        /// uses COLOR_SUCCESS and setCantUpgrade uses COLOR_NO_UP.
        /// </summary>
        public const uint COLOR_SUCCESS = 0x33FF33;
        public const uint COLOR_FAIL = 0xFF3333;
        public const uint COLOR_NO_UP = 0xFCBF39;

        /// <summary>
        /// The master1 price labels and button go to the free LabPanel in _OnConstructed.
        /// </summary>
        [BindWidget("label_master1_price1")]
        TextWidget _master1price1;
        [BindWidget("label_master1_price2")]
        TextWidget _master1price2;
        [BindWidget("label_master1_price4")]
        TextWidget _master1price4;
        [BindWidget("button_master1")]
        ButtonWidget _master1button;

        /// <summary>
        /// The master2 widgets go to the paid LabPanel, which is the only panel ever given a star
        /// price.
        /// </summary>
        [BindWidget("label_master2_price1")]
        TextWidget _master2price1;
        [BindWidget("label_master2_price2")]
        TextWidget _master2price2;
        [BindWidget("label_master2_price4")]
        TextWidget _master2price4;
        [BindWidget("button_master2")]
        ButtonWidget _master2button;

        /// <summary>
        /// These animation widgets are handed to LabArea, which raises the end and finished events
        /// that drive the result display.
        /// </summary>
        [BindWidget("anim_slot_bg")]
        Animation.AnimableWidget _slotBgAnim;
        [BindWidget("anims_start")]
        AnimationGroupWidget _animsStart;
        [BindWidget("anims_success")]
        AnimationGroupWidget _animsSuccess;
        [BindWidget("anims_fail")]
        AnimationGroupWidget _animsFail;
        [BindWidget("anims_broken")]
        AnimationGroupWidget _animsBroken;
        [BindWidget("anims_bubble")]
        AnimationGroupWidget _animsBubble;
        [BindWidget("anims_white")]
        AnimationGroupWidget _animsWhite;
        [BindWidget("anims_black")]
        AnimationGroupWidget _animsBlack;

        /// <summary>
        /// Drop target for the item being upgraded; it takes over the cell type and index of the
        /// inventory slot the item came from.
        /// </summary>
        [BindWidget("upgrade_slot")]
        ItemSlotWidget _slotUpgrade;
        [BindWidget("label_upgrade")]
        TextWidget _textUpgrade;
        [BindWidget("label_chance")]
        TextWidget _textChance;
        [BindWidget("label_hintbonus")]
        TextWidget _textHintBonus;

        /// <summary>
        /// _placeDot is the anchor that initUpgradeMask uses to centre the dot stack horizontally.
        /// </summary>
        [BindWidget("dotplace")]
        Widget _placeDot;
        [BindWidget("dotstack")]
        DotScrollableStackWidget _stackDot;
        [BindWidget("button_prev")]
        ButtonWidget _btnPrev;
        [BindWidget("button_next")]
        ButtonWidget _btnNext;

        /// <summary>
        /// Both info buttons share one handler, which picks its text by comparing the pressed
        /// widget with each field.
        /// </summary>
        [BindWidget("button_info_free")]
        ButtonWidget _infoButtonSam;
        [BindWidget("button_info_buy")]
        ButtonWidget _infoButtonShaldon;

        [BindWidget("hero_stats")]
        HeroAttributesWidget _heroStats;
        [BindWidget("hero_inventory")]
        InventoryWidget _inventory;
        [BindWidget("hero_buffs")]
        BuffPanelWidget _buffsPanel;

        /// <summary>
        /// Placeholders that QuestManager may turn into task quest buttons in showQuestAvatar.
        /// </summary>
        [BindWidget("qbutton_q10")]
        Widget _qbutton_q10;
        [BindWidget("qbutton_q11")]
        Widget _qbutton_q11;
        /// <summary>
        /// Filled by QuestManager through a ref parameter; it stays null until a button is created.
        /// </summary>
        List<TaskQuests.QuestButtonWidget> _questsPlaces;

        /// <summary>
        /// Optional full-area touch zone; a touch that misses every slot clears the drag state and
        /// highlights.
        /// </summary>
        [BindWidget("inventory_deselector")]
        TouchAreaWidget _inventoryDeselector;

        /// <summary>
        /// Drives the start, success, fail and broken animations for each upgrade or repair
        /// response.
        /// </summary>
        LabArea _area;
        /// <summary>
        /// Inventory slot that the current item was taken from; it stays dimmed and undraggable
        /// until _resetUpgradeSlot restores it.
        /// </summary>
        ItemSlotWidget _slotToUpgrade;
        /// <summary>
        /// Original cell type of _slotToUpgrade, saved so it can be put back when the item leaves
        /// the upgrade slot.
        /// </summary>
        Logic.GameEnum.eInventoryType _slotToUpgradeType = Logic.GameEnum.eInventoryType.INVENTORY_TYPE_NONE;

        /// <summary>
        /// Preview items keyed by upgrade type index, filled by parseUpgradeItem; a dot's mask is
        /// the key used to look them up.
        /// </summary>
        Dictionary<int, Logic.Item> _upgradedItems = new Dictionary<int, Logic.Item>();
        /// <summary>
        /// Currently selected dot; null when the mask is empty or after initUpgradeMask has rebuilt
        /// the stack.
        /// </summary>
        DotItemData _curUpgrade;

        LabPanel _freeLab;
        LabPanel _payLab;

        /// <summary>
        /// Preview item for the selected upgrade type; _putToUpgrade compares its id to decide
        /// whether to query the server again.
        /// </summary>
        Logic.Item _updatedItem;

        /// <summary>
        /// Upgrade prices and repair prices are exclusive: setUpgradeCost zeroes the repair values,
        /// and initRepairItemPrice zeroes the upgrade values and the chance.
        /// </summary>
        int _upgradeMoneyFree;
        int _upgradeMoneyBuy;
        int _upgradeStars;
        int _upgradeChance;
        int _repairMoney;
        int _repairStars;

        // progress items
        [BindWidget("upgrade_progress_anim")]
        FlashItemProgressWidget upgradeProgress;
        [BindWidget("discount_panel")]
        Widget _discountPanel;
        [BindWidget("discount_amount")]
        TextWidget _discountAmount;

        /// <summary>
        /// Result of the last upgrade or repair response, kept until the animation finishes and
        /// _applyLastData consumes it; an item id of 0 means there is nothing pending.
        /// </summary>
        bool _lastUpgradeBroken = false;
        Logic.ProtocolModels.PartialHeroChangesProtocolModel _lastUpgradeChanges = null;
        Dictionary<string, object> _lastUpgradeHints = null;
        Logic.ProtocolModels.ItemProtocolModel _lastUpgradeItem = null;
        int _lastUpgradeItemId = 0;
        /// <summary>
        /// Progress values passed to the progress animation in _onResultStart; missing protocol
        /// values become 0.
        /// </summary>
        int _lastUpgradeProgress;
        int _lastUpgradeProgressDelta;
        int _lastUpgradeProgresMultiplier;
        bool _lastUpgradeRepair = false;
        bool _lastUpgradeResult = false;

        /// <summary>
        /// Set from the star choice when a request is sent, read to pick the master text when the
        /// response arrives, then set back to true.
        /// </summary>
        bool _freeMaster = false;

        /// <summary>
        /// True while a request or its animation is running; drags into or out of the upgrade slot
        /// are ignored during that time.
        /// </summary>
        bool _isUpgrading = false;
        Widget _touch_locker = null;
        /// <summary>
        /// Shared by lockUpdateAttributes and lockUpdateInventory; while true,
        /// _UpdateHeroAttributes does nothing.
        /// </summary>
        bool _lockUpdateAttributes = false;


        public LabForm()
        {
        }

        protected override void _OnConstructed()
        {
            // The bound widgets are only used after base construction, so the panels, the area and
            // the event wiring come after this call.
            base._OnConstructed();

            _freeLab = new LabPanel(false, _master1price1, _master1price2, _master1price4, _master1button, _onFreeUpgrade);
            _payLab = new LabPanel(true, _master2price1, _master2price2, _master2price4, _master2button, _onPayUpgrade);
            _area = new LabArea(_slotBgAnim, _animsStart, _animsSuccess, _animsFail, _animsBroken, _animsBubble, _animsWhite, _animsBlack);
            // _onResultStart reads the stored _lastUpgrade fields, and _onEffectFinished clears
            // them, so the result is only shown if end is raised before finished.
            _area.finished += _onEffectFinished;
            _area.end += _onResultStart;
            _stackDot.selected += _onDotClick;
            _btnPrev.pressed += _onPrevUpgrade;
            _btnNext.pressed += _onNextUpgrade;
            _infoButtonSam.pressed += _OnInfoButtonPressed;
            _infoButtonShaldon.pressed += _OnInfoButtonPressed;

            _slotUpgrade.endDrag += _HandleSlotDrag;
            _slotUpgrade.beginDrag += _HandleSlotHighlight;
            // The upgrade slot takes part in drag and drop only; items placed in it cannot be used
            // from here.
            _slotUpgrade.canUse = false;

            if (_inventoryDeselector != null)
            {
                _inventoryDeselector.touched += area =>
                {
                    _clearInventorySelection(area.LastTouchPos);
                    
                };
            }

            // Starts with empty panels, no dots, hidden progress and the drop prompt as the hint
            // text.
            _clear(true);

            if (_heroData != null)
                _heroData.setConversionFlag(Logic.TutorialData.ITEM_UPGRADE, true);
            // Creates and refreshes the task quest buttons for this screen.
            showQuestAvatar(null);

            Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Lab);
            Statistics.GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME);

            // Keeps the discount badge up to date; the listener is removed in _OnDestroyed.
            Logic.GameData.addDataChangeListener(Logic.DataEvent.SubType.PROMO_EVENTS, _OnPromoChanged);
            _updatePromo();
        }

        protected override void _OnDestroyed()
        {
            base._OnDestroyed();
            Logic.GameData.removeDataChangeListener(_OnPromoChanged);
            ItemsFlyHelper.lockUpdateBuffsPanel(null, false, false);
        }


        protected override void _OnDestroy()
        {
            // Restores the source inventory slot's alpha, drag flag and cell type before the
            // inventory snapshots are destroyed.
            _resetUpgradeSlot();
            _inventory.DestroySnapshots();
            base._OnDestroy();
        }

        bool _OnPromoChanged(Logic.DataEvent evt)
        {
            _updatePromo();
            return false;
        }

        void _updatePromo()
        {
            if (_discountPanel != null)
            {
                bool visible = false;
                int amount = 0;
                // The last promo in list order with a positive lab discount wins. For example,
                // discounts of 20 then 10 show 10. With none, the panel is hidden and shows 0.
                foreach (Logic.PromoEventData promoData in Logic.GameData.PromoEventList.Value)
                {
                    if (promoData.labDiscount > 0)
                    {
                        amount = promoData.labDiscount;
                        visible = true;
                    }
                }
                _discountAmount.Text = amount.ToString() + "<nbsp0>%";
                _discountPanel.Visible = visible;
            }
        }

        void _OnInfoButtonPressed(ButtonWidget w)
        {
            // The hint is anchored at the pressed button and limited to 700 wide; any other widget
            // leaves it without text.
            CommonHintForm hf = Widget.Spawn<CommonHintForm>();
            hf.SetHintedPos(w.ScreenPos);
            hf.SetWidthLimit(700);       
            if(w == _infoButtonSam)
            {
                hf.addText(Common.TextManager.Singleton.ParseAndFormat("TEXTID_LAB_1"), Graphics.HorzAlign.Center, Color.black, 12, false);
                return;
            }
            if(w == _infoButtonShaldon)
            {
                hf.addText(Common.TextManager.Singleton.ParseAndFormat("TEXTID_LAB_2"), Graphics.HorzAlign.Center, Color.black, 12, false);
                return;
            }
        }

        void _clearInventorySelection(Geom2d.Vector touchPos)
        {
            // Touches that arrive during a drag are left alone so they cannot cancel the drop in
            // progress.
            if (ItemSlotWidget.DragStarted)
            {
                return;
            }
            // Checks the bag slots, then the upgrade slot, then the inventory widget's slots; only
            // a touch that misses all three clears the selection.
            bool pressInsideZone = Logic.HeroInventory.canTouchToAnyBagSlot(touchPos);
            
            if (!pressInsideZone)
            {
                pressInsideZone = _slotUpgrade.canTouchToSlot(touchPos);
            }
           
            if (!pressInsideZone)
            {
                pressInsideZone = _inventory.canTouchToAnySlot(touchPos);
            }
            
            if (!pressInsideZone)
            {
                ItemSlotWidget.clearDragState();
                Logic.HeroInventory.resetHighlight();
                _slotUpgrade.SetHightLight(false);
            }
            
        }

        /// <summary>
        /// Refreshes the items, then subscribes the studio, backpack and battle slots to this
        /// form's drag handlers so that drops onto the upgrade slot reach _HandleSlotDrag.
        /// </summary>
        void _UpdateInvenory()
        {

            if (_inventory == null)
                return;
            _inventory.SetHero(_heroData);
            _inventory.UpdateItems();
            _inventory.SubscribeStudioSlots(_HandleSlotDrag, _HandleSlotHighlight);
            _inventory.SubscribeBackPackSlots(_HandleSlotDrag, _HandleSlotHighlight);
            _inventory.SubscribeBattleSlots(_HandleSlotDrag, _HandleSlotHighlight);
            if (_slotUpgrade != null)
                _slotUpgrade.forceUpdate();
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            _UpdateHeroAttributes();
            _UpdateInvenory();
        }

        /// <summary>
        /// Requires the inventory and both slots to exist; otherwise the drop is ignored.
        /// </summary>
        private void _HandleSlotDrag(ItemSlotWidget from, ItemSlotWidget to)
        {
            if (_inventory != null && from != null && to != null)
            {
                _slotUpgrade.SetHightLight(false);

                // Dropping another slot onto the upgrade slot loads it. During an upgrade nothing
                // happens, and the inventory's own handler is not called either.
                if (to == _slotUpgrade && from != _slotUpgrade)
                {
                    if (!_isUpgrading)
                    {
                        _putToUpgrade(from);
                        Logic.HeroInventory.resetHighlight();
                        ItemSlotWidget.ClearDragImage();
                    }
                }
                else if (from == _slotUpgrade && from.Item != null && to != _slotUpgrade)
                {
                    if (!_isUpgrading)
                    {
                        _getFromUpgrade(to);
                        Logic.HeroInventory.resetHighlight();
                        ItemSlotWidget.ClearDragImage();
                    }
                }
                else
                {
                    _inventory.handleSlotDrag(from, to);
                }
            }
        }

        /// <summary>
        /// Highlights the upgrade slot as a target unless the drag starts from it, and lets
        /// HeroInventory highlight the other valid targets.
        /// </summary>
        private void _HandleSlotHighlight(ItemSlotWidget from)
        {
            if (from != _slotUpgrade)
                _slotUpgrade.SetHightLight(true);
            Logic.HeroInventory.highlightAvailable(from);
        }

        void _UpdateHeroAttributes()
        {
            if (_heroStats == null || _lockUpdateAttributes)
                return;
            // The average rating for the hero's level is given to the stats widget as a reference
            // value.
            int avgRating = Logic.GameData.getAverageTotalPoints(_heroData.lvl);
            _heroStats.SetValues(_heroData, avgRating, !IsOther, true, false);
        }
#region

        void _clear(bool resetMask)
        {
            // Also hides the upgrade progress.
            _clear(resetMask, true);
        }

        /// <summary>
        /// resetMask rebuilds an empty dot stack, which also drops the selected upgrade.
        /// showUpgradeEffect passes false for both flags so the dots and the progress stay visible
        /// during the animation.
        /// </summary>
        void _clear(bool resetMask, bool hideProgress)
        {
            if (_freeLab != null)
                _freeLab.clear();
            if (_payLab != null)
                _payLab.clear();
            if (resetMask)
                initUpgradeMask(0);
            if (_textUpgrade != null)
            {
                _textUpgrade.Text = String.Empty;
                _textUpgrade.Visible = false;
            }
            if (_btnNext != null)
                _btnNext.Visible = false;
            if (_btnPrev != null)
                _btnPrev.Visible = false;
            if (hideProgress)
                _showProgress(false);
            _setHintBonusText(Common.TextManager.Singleton.GetText("LAB_UPGRADE_DROP_TEXT"));
            if (_textChance != null)
                _textChance.Text = String.Empty;
        }

        /// <summary>
        /// Only shows the name label; callers set its text.
        /// </summary>
        void _showUpgradeTexts(bool repair)
        {
            if (_textUpgrade != null)
                _textUpgrade.Visible = true;
        }

#endregion
#region

        /// <summary>
        /// Stores the repair response and plays the animation as a success. _clear(false) keeps the
        /// dots. The master text uses _freeMaster as set when the request was sent, and only then
        /// is the flag reset.
        /// </summary>
        public void repairItem(Logic.ProtocolModels.ItemRepairResponseProtocolModel protocol)
        {
            _lastUpgradeChanges = protocol.changes;
            _lastUpgradeItemId = protocol.itemId;
            _lastUpgradeRepair = true;
            _slotUpgrade.canDrag = false;
            _area.start(true, false, true);
            _clear(false);
            string masterType = Common.TextManager.Singleton.GetText(_freeMaster ? "LAB_MASTER_FREE" : "LAB_MASTER_BUY");
            _setHintBonusText(Common.TextManager.Singleton.ParseAndFormat("LAB_UPGRADE_PROCESS", masterType));
            _freeMaster = true;
        }

        /// <summary>
        /// Switches the panels to repair mode: the free panel shows only money and the paid panel
        /// only stars. Zeroing the chance means _onFreeUpgrade never asks for confirmation on a
        /// repair.
        /// </summary>
        public void initRepairItemPrice(int money, int stars)
        {
            _upgradeMoneyFree = 0;
            _upgradeMoneyBuy = 0;
            _upgradeStars = 0;
            _upgradeChance = 0;
            _repairMoney = money;
            _repairStars = stars;
            _freeLab.setRepair(money, 0);
            _payLab.setRepair(0, stars);
            _showProgress(false);

            Logic.Item item = _slotUpgrade != null ? _slotUpgrade.Item : null;
            Logic.ItemProto proto = item != null ? item.proto : null;
            if (proto != null)
            {
                _showUpgradeTexts(true);
                if (_textUpgrade != null)
                {
                    string upgradeName = Common.TextManager.Singleton.GetText(proto.name);
                    // A level above 0 is shown as a suffix, so an item at level 2 reads "Name +2".
                    int level = item.getUpgradedLevel();
                    if (level > 0)
                        upgradeName += " +" + level;
                    _textUpgrade.Text = upgradeName;
                }
                _setHintBonusText(Common.TextManager.Singleton.GetText("LAB_REPAIR_TEXT"));
            }
        }

#endregion
#region

        /// <summary>
        /// Slots each response entry into an 8-entry array by itemIndex, which must be 0 to 7, or
        /// the write throws. A later duplicate index replaces an earlier one. Entries without an
        /// index are skipped.
        /// </summary>
        public bool parseUpgradeItem(List<Logic.ProtocolModels.ItemUpgradeDataProtocolModel> sourceItems)
        {
            Logic.ProtocolModels.ItemUpgradeDataProtocolModel[] items = new Logic.ProtocolModels.ItemUpgradeDataProtocolModel[8];
            if (sourceItems != null)
            {
                foreach (Logic.ProtocolModels.ItemUpgradeDataProtocolModel data in sourceItems)
                {
                    if (data != null && data.itemIndex.HasValue)
                    {
                        items[data.itemIndex.Value] = data;
                    }
                }
            }

            _upgradedItems.Clear();
            // Only indices from UPGRADE_BASE to UPGRADE_MAX are turned into preview items, each
            // stored under its index so the dot masks can find them.
            for (int i = (int)Logic.GameEnum.eUpgrades.UPGRADE_BASE; i <= (int)Logic.GameEnum.eUpgrades.UPGRADE_MAX; ++i)
            {
                if (items[i] != null)
                {
                    Logic.ProtocolModels.ItemUpgradeProtocolModel model = items[i].item;
                    object hintData = items[i].hints;
                    Logic.Item item = Logic.GameData.createItem(model);
                    if (item != null)
                    {
                        _upgradedItems[i] = item;
                        item.parseHints(hintData);
                        Logic.ItemProto proto = Logic.GameData.getItemProto(item.protoId);
                        if (proto != null)
                        {
                            _showUpgradeTexts(false);
                            if (_textUpgrade != null)
                            {
                                string itemName = Common.TextManager.Singleton.GetText(proto.name);
                                // Pets report their level through totalUpgradeLevel and other
                                // items through getUpgradedLevel. The label shows level minus one,
                                // so level 3 reads "+2" and level 1 has no suffix. Each preview
                                // overwrites the label, so the last one wins.
                                int level = model is Logic.ProtocolModels.PetUpgradeProtocolModel ? (model as Logic.ProtocolModels.PetUpgradeProtocolModel).totalUpgradeLevel : item.getUpgradedLevel();

                                if (level > 1)
                                    itemName += " +" + (level - 1);
                                _textUpgrade.Text = itemName;
                            }
                        }
                    }
                }
            }
            // True when at least one preview item could be created.
            return _upgradedItems.Count > 0;
        }

        /// <summary>
        /// A null cost leaves the current prices untouched. Otherwise the repair prices are zeroed,
        /// the free panel gets only money, the paid panel gets money and stars, and the chance text
        /// is updated.
        /// </summary>
        public void setUpgradeCost(Logic.ProtocolModels.UpgradeCostProtocolModel cost)
        {
            if (cost == null)
                return;
            _repairMoney = 0;
            _repairStars = 0;
            _upgradeMoneyFree = cost.moneyFree;
            _upgradeMoneyBuy = cost.moneyBuy;
            _upgradeStars = cost.stars;
            _upgradeChance = cost.chance;
            _freeLab.setParams(_upgradeMoneyFree, 0);
            _payLab.setParams(_upgradeMoneyBuy, _upgradeStars);
            if (_textChance != null)
                _textChance.Text = Common.TextManager.Singleton.ParseAndFormat("LAB_UPGRADE_CHANCE", _upgradeChance);
        }

        /// <summary>
        /// Removes the dots and panels and shows the item name with its level, along with a
        /// success-coloured hint that no further upgrade exists.
        /// </summary>
        public void setFullUpgrade()
        {
            _clear(true);
            if (_textUpgrade != null && _slotUpgrade != null)
            {
                Logic.Item item = _slotUpgrade.Item;
                Logic.ItemProto proto = item != null ? item.proto : null;
                if (proto != null)
                {
                    _textUpgrade.Visible = true;
                    _textUpgrade.Text = Common.TextManager.Singleton.GetText(proto.name) + " +" + item.getUpgradedLevel();
                }
            }
            _setHintBonusText(FormattedText.getColored(Common.TextManager.Singleton.GetText("LAB_UPGRADE_FULL"), COLOR_SUCCESS));
        }

        /// <summary>
        /// Like setFullUpgrade, but without the level suffix and with the COLOR_NO_UP hint.
        /// </summary>
        public void setCantUpgrade()
        {
            _clear(true);
            if (_textUpgrade != null && _slotUpgrade != null)
            {
                Logic.Item item = _slotUpgrade.Item;
                Logic.ItemProto proto = item != null ? item.proto : null;
                if (proto != null)
                {
                    _textUpgrade.Visible = true;
                    _textUpgrade.Text = Common.TextManager.Singleton.GetText(proto.name);
                }
            }
            _setHintBonusText(FormattedText.getColored(Common.TextManager.Singleton.GetText("LAB_CANT_UPGRADE"), COLOR_NO_UP));
        }

#endregion
#region

        /// <summary>
        /// Each set bit i of the 32-bit mask becomes a dot built from i; for example, mask 10
        /// (binary 1010) gives dots 1 and 3. Every set bit needs a matching entry in
        /// _upgradedItems, because _setCurUpgrade uses the dictionary indexer, which throws for a
        /// missing key.
        /// </summary>
        public void initUpgradeMask(int mask)
        {
            if (_stackDot != null)
            {
                // The previous selection's position is kept if the new stack still has that many
                // dots; otherwise selection falls back to the first dot.
                int curIndex = 0;
                if (_curUpgrade != null)
                    curIndex = _stackDot.getIndex(_curUpgrade);
                _curUpgrade = null;
                List<DotItemData> dotItems = new List<DotItemData>();
                for (int i = 0; i < 32; ++i)
                {
                    if ((mask & (1 << i)) != 0)
                        dotItems.Add(new DotItemData(i));
                }

                _stackDot.SetItems(dotItems);
                // Shifts the stack left by half its span from the anchor. For example, with 3 dots
                // and an anchor width of 20 it starts 20 left of _placeDot.X.
                _stackDot.Position = new Geom2d.Vector(_placeDot.X - (_stackDot.count() - 1) * _placeDot.Width / 2f, _stackDot.Y);
                if (_stackDot.getItem(curIndex) == null)
                    curIndex = 0;
                _setCurUpgrade(_stackDot.getItem(curIndex));

                // Previous and next are only useful with two or more dots.
                if (_btnNext != null)
                    _btnNext.Visible = dotItems.Count > 1;
                if (_btnPrev != null)
                    _btnPrev.Visible = dotItems.Count > 1;
            }
        }

        /// <summary>
        /// Stores the whole upgrade response, mapping missing nullable values to false or 0, and
        /// blocks dragging the item until the effect finishes. Dots and progress stay on screen
        /// while the animation plays.
        /// </summary>
        public void showUpgradeEffect(Logic.ProtocolModels.ItemUpgradeResponseProtocolModel protocol)
        {
            _lastUpgradeBroken = protocol.broken.GetValueOrDefault();
            _lastUpgradeChanges = protocol.changes;
            _lastUpgradeHints = proto.protobuf.util.ObjectValue.convertHintData(protocol.hints);
            _lastUpgradeItem = protocol.item;
            _lastUpgradeItemId = protocol.itemId;
            _lastUpgradeResult = protocol.result;
            _lastUpgradeProgress = protocol.upgradeProgress.GetValueOrDefault();
            _lastUpgradeProgressDelta = protocol.progressDelta.GetValueOrDefault();
            _lastUpgradeProgresMultiplier = protocol.progresMultiplier.GetValueOrDefault();
            _slotUpgrade.canDrag = false;
            // The third argument is true for a paid upgrade or for a chance of 100 or more.
            _area.start(_lastUpgradeResult, _lastUpgradeBroken, !_freeMaster || _upgradeChance >= 100);
            _clear(false, false);
            string masterType = Common.TextManager.Singleton.GetText(_freeMaster ? "LAB_MASTER_FREE" : "LAB_MASTER_BUY");
            _setHintBonusText(Common.TextManager.Singleton.ParseAndFormat("LAB_UPGRADE_PROCESS", masterType));
            _freeMaster = true;
        }

        void _setHintBonusText(string text)
        {
            if (_textHintBonus != null)
            {
                _textHintBonus.Text = text;
                // Shrinks the font by two steps once when the text is taller than the label; there
                // is no second attempt.
                if (_textHintBonus.GetActualSize().Height > _textHintBonus.Height)
                    _textHintBonus.Text = FormattedText.changeFontSize(text, -2);
            }
        }

        /// <summary>
        /// Puts the updated item back into the slot and animates its progress toward the next
        /// level. A failed upgrade is marked broken on the item unless this was a repair. It does
        /// nothing if the response was already applied.
        /// </summary>
        void _onResultStart()
        {
            if (_lastUpgradeItemId != 0)
            {
                bool resultSuccess = _lastUpgradeResult;
                bool repair = _lastUpgradeRepair;
                Logic.Item updatedItem = Logic.GameData.findItem(_lastUpgradeItemId, -1);
                if (_slotUpgrade != null && updatedItem != null)
                {
                    updatedItem.br = !repair && _lastUpgradeBroken;
                    _slotUpgrade.Item = updatedItem;
                    upgradeProgress.animateProgress(updatedItem, resultSuccess, updatedItem.getUpgradedLevel()+1, 
                      _lastUpgradeProgress, _lastUpgradeProgressDelta, _lastUpgradeProgresMultiplier);
                }
            }
        }

        /// <summary>
        /// Input is unlocked only here, not when the response arrives, so controls stay blocked for
        /// the whole animation.
        /// </summary>
        void _onEffectFinished()
        {
            _slotUpgrade.canDrag = true;
            _showUpgradeTexts(false);
            _applyLastData();
            _UpdateHeroAttributes();
            LockControls(false);
        }

        /// <summary>
        /// Applies the stored response once the effect has finished. The repair branch is checked
        /// first. A success, or a failure that did not break the item, keeps the dots. A breaking
        /// failure clears them. Every branch asks the server for fresh upgrade info.
        /// </summary>
        void _applyLastData()
        {
            if (_lastUpgradeItemId != 0)
            {
                bool repair = _lastUpgradeRepair;
                bool result = _lastUpgradeResult;
                bool broken = _lastUpgradeBroken;
                Logic.Item updatedItem = Logic.GameData.findItem(_lastUpgradeItemId, -1);
                if (updatedItem != null)
                {
                    _highlightUpgradeSlot(result);
                    Logic.ChangedHandler.instance.handlePartialNotificationChanges(_lastUpgradeChanges, null);
                    // Progress is only updated by upgrades; a repair keeps the item's stored
                    // progress.
                    if (!repair)
                        updatedItem.upr = _lastUpgradeProgress;

                    if (repair)
                    {
                        updatedItem.resetHints();
                        updatedItem.br = false;
                        updatedItem.notify();
                        _setUpgradeBroken(updatedItem);
                        Logic.HeroInventory.updateSelfInventory();
                        Logic.GameData.hero.notify(Logic.DataEvent.SubType.ITEM);
                        _repeatUpgradeRequest();
                    }
                    else if (result || !broken)
                    {
                        if (result)
                        {
                            updatedItem.resetHints();
                            // On success the item is re-parsed from the response and its hints
                            // reloaded, so the inventory shows the upgraded stats.
                            updatedItem.parse(_lastUpgradeItem, false);
                            updatedItem.parseHints(_lastUpgradeHints);
                            updatedItem.notify();
                        }
                        _repeatUpgradeRequest();
                    }
                    else
                    {
                        // A broken item gets no upgrade options, so the dots are cleared before
                        // the item is shown broken and highlighted everywhere.
                        initUpgradeMask(0);
                        _setUpgradeBroken(updatedItem);
                        _repeatUpgradeRequest();
                        Logic.HeroInventory.highlightItemAll(updatedItem);
                        Logic.HeroInventory.updateSelfInventory();
                        Logic.GameData.hero.notify(Logic.DataEvent.SubType.ITEM);
                    }
                }

            }
            // Resetting the item id to 0 turns later _onResultStart and _applyLastData calls into
            // no-ops until the next response arrives.
            _lastUpgradeBroken = false;
            _lastUpgradeChanges = null;
            _lastUpgradeHints = null;
            _lastUpgradeItem = null;
            _lastUpgradeItemId = 0;
            _lastUpgradeRepair = false;
            _lastUpgradeResult = false;        
        }

        void _highlightUpgradeSlot(bool success)
        {
        }
#endregion
#region

        void _setCurUpgrade(DotItemData dotItem)
        {
            // The item in the slot is captured first so getUpdateText can compare it with the
            // preview for the chosen type.
            Logic.Item prevItem = _slotUpgrade != null ? _slotUpgrade.Item : null;
            _curUpgrade = dotItem;
            if (_curUpgrade != null)
            {
                _stackDot.SelectItem(_curUpgrade);
                int upgradeType = _curUpgrade.mask;
                // The dot's mask is the key into _upgradedItems; a key that is missing throws
                // rather than returning null.
                _updatedItem = _upgradedItems[upgradeType];
                if (_updatedItem != null)
                    _setHintBonusText(_updatedItem.getUpdateText(upgradeType, null, prevItem));
            }
        }

        /// <summary>
        /// Clears the old previews before querying, so stale options are never shown for a new
        /// item. Items with id 0 are not queried.
        /// </summary>
        void _requestUpgrade(Logic.Item item)
        {
            _updatedItem = null;
            _upgradedItems.Clear();
            Logic.HeroData hero = Logic.GameData.hero;
            if (hero != null && item != null && item.id != 0)
            {
                // Loads the item's hints for the hero's class and level if they are not yet
                // loaded.
                if (!item.hintsInited())
                    Logic.HintHelper.getItemHint(item, hero.classID, hero.lvl);

                Logic.ProtocolModels.ItemGetUpgradeInfoRequestProtocolModel model = 
                    new Logic.ProtocolModels.ItemGetUpgradeInfoRequestProtocolModel();
                model.itemId= item.id;
                GameCore.NetworkClient.SendQuery("iup.inf", model, true, 15);
            }
        }

        /// <summary>
        /// Confirmation callback for a free upgrade below 100 percent chance; only a positive
        /// answer sends the request.
        /// </summary>
        void _handleChance(bool result)
        {
            if (result)
                _sendUpgradeReq(false);
        }

        /// <summary>
        /// Needs a selected dot and an item in the slot. Upgrade type 0 is never sent. _freeMaster
        /// records which master was used, for the progress text.
        /// </summary>
        void _sendUpgradeReq(bool useStars)
        {
            if (_curUpgrade != null && _slotUpgrade != null && _slotUpgrade.Item != null)
            {
                Logic.Item item = _slotUpgrade.Item;
                int upgradeType = _curUpgrade.mask;
                if (upgradeType > 0)
                {
                    _freeMaster = !useStars;
                    Logic.ProtocolModels.ItemUpgradeRequestProtocolModel model = 
                        new Logic.ProtocolModels.ItemUpgradeRequestProtocolModel();
                    model.itemId = item.id;
                    model.stars = useStars;
                    model.upgradeType = upgradeType;
                    _sendRequest("iup.item", model);
                }
            }

        }

        /// <summary>
        /// Only sends for an item flagged broken.
        /// </summary>
        void _sendRepairReq(bool useStars)
        {
            if (_slotUpgrade != null && _slotUpgrade.Item != null)
            {
                Logic.Item item = _slotUpgrade.Item;
                if (item.br)
                {
                    _freeMaster = !useStars;
                    Logic.ProtocolModels.ItemRepairRequestProtocolModel model =
                        new Logic.ProtocolModels.ItemRepairRequestProtocolModel();
                    model.itemId = item.id;
                    model.stars = useStars;
                    _sendRequest("iup.rep", model);
                }
            }
        }

        /// <summary>
        /// Locks input after the query is sent. A failed query unlocks it at once; a successful one
        /// stays locked until _onEffectFinished.
        /// </summary>
        void _sendRequest(string request, Logic.AbstractData protocol)
        {
            GameCore.NetworkClient.SendQuery(request, protocol, true, 15).addEventListener(
                delegate(Logic.Event evt)
                {
                    Logic.NetworkQueryEvent queryEvent = evt as Logic.NetworkQueryEvent;
                    if (!queryEvent.isSuccess)
                        LockControls(false);
                    return true;
                });
            LockControls(true);
        }

        void _onFreeUpgrade(ButtonWidget widget)
        {
            if (_slotUpgrade != null && _slotUpgrade.Item != null)
            {
                Logic.Item item = _slotUpgrade.Item;
                Logic.HeroData hero = Logic.GameData.hero;
                // A broken item is charged the repair price, and any other item the free upgrade
                // price.
                int money = item.br ? _repairMoney : _upgradeMoneyFree;
                if (money > hero.money)
                {
                    MessageForm.Warning("LAB_NOT_ENOUGH_MONEY");
                }
                else if (!item.br && _upgradeChance < 100)
                {
                    MessageForm.Warning(null, "LAB_CHANCE_TITLE", _handleChance, "LAB_CHANCE_ACTION_LABEL").
                        setMessageText("LAB_CHANCE_WARNING", _upgradeChance).
                        resizeToText(10);
                }
                else
                {
                    if (item.br)
                        _sendRepairReq(false);
                    else
                        _sendUpgradeReq(false);
                }
            }


        }

        void _onPayUpgrade(ButtonWidget widget)
        {
            if (_slotUpgrade != null && _slotUpgrade.Item != null)
            {
                Logic.Item item = _slotUpgrade.Item;
                Logic.HeroData hero = Logic.GameData.hero;
                int stars = item.br ? _repairStars : _upgradeStars;
                // The money check always uses the paid upgrade price, which initRepairItemPrice
                // sets to 0, so a repair is only checked for stars.
                if (_upgradeMoneyBuy > hero.money)
                {
                    MessageForm.Warning("LAB_NOT_ENOUGH_MONEY");
                }
                else if (stars > hero.stars)
                {
                    // Not enough stars opens the buy-stars prompt instead of a plain warning.
                    MessageForm.BuyStars("LAB_NOT_ENOUGH_STARS");
                }
                else
                {
                    if (item.br)
                        _sendRepairReq(true);
                    else
                        _sendUpgradeReq(true);
                }
            }
        }

        void _onDotClick(DotItemData dotItem)
        {
            if (dotItem != null)
            {
                _setCurUpgrade(dotItem);
            }
        }

        void _onNextUpgrade(ButtonWidget widget)
        {
            if (_curUpgrade != null && _stackDot != null && _stackDot.count() > 1)
            {
                int index = _stackDot.getIndex(_curUpgrade);
                int count = _stackDot.count();
                // Wraps around: with 3 dots, index 2 moves to 0.
                index = (index + 1) % count;
                _setCurUpgrade(_stackDot.getItem(index));
            }
        }

        void _onPrevUpgrade(ButtonWidget widget)
        {
            if (_curUpgrade != null && _stackDot != null && _stackDot.count() > 1)
            {
                int index = _stackDot.getIndex(_curUpgrade);
                int count = _stackDot.count();
                // Adding count keeps the value non-negative: with 3 dots, index 0 becomes (0 - 1 +
                // 3) % 3 = 2.
                index = (index - 1 + count) % count;
                _setCurUpgrade(_stackDot.getItem(index));
            }
        }

#endregion
#region

        void _putToUpgrade(ItemSlotWidget from)
        {
            Logic.Item item = from.Item;

            // Empty slots and items without a proto id or type are rejected.
            if (item == null || item.protoId <= 0 || item.type <= 0)
                return;

            // Releases any earlier source slot before taking over this one, so only one inventory
            // slot is dimmed at a time.
            _resetUpgradeSlot();
            _slotToUpgrade = from;
            _slotToUpgrade.itemImageAlpha = 0.5f;
            _slotToUpgrade.canDrag = false;
            // The source slot's cell type and index move to the upgrade slot, and the source slot
            // becomes typeless, so a later drag out of the upgrade slot is handled as a move from
            // the original slot.
            _slotToUpgradeType = _slotToUpgrade.cellType;
            _slotToUpgrade.cellType = Logic.GameEnum.eInventoryType.INVENTORY_TYPE_NONE;
            _slotUpgrade.cellType = _slotToUpgradeType;
            _slotUpgrade.setIndex(_slotToUpgrade.getIndex());

            if (_slotUpgrade != null)
                _slotUpgrade.Item = item;

            // _resetUpgradeSlot above clears the preview, so the upgrade info is fetched again even
            // for the same item.
            if (_updatedItem == null || _updatedItem.id != item.id)
                _requestUpgrade(item);
        }

        /// <summary>
        /// Used after every applied response to refresh the options for the item still in the slot.
        /// </summary>
        void _repeatUpgradeRequest()
        {
            if (_slotUpgrade != null && _slotUpgrade.Item != null)
                _requestUpgrade(_slotUpgrade.Item);
        }

        void _setUpgradeBroken(Logic.Item item)
        {
            if (_slotUpgrade != null)
                _slotUpgrade.Item = item;
        }

        /// <summary>
        /// Restores the source slot to its saved cell type and full opacity, and empties the
        /// upgrade slot, which also clears the panels and dots.
        /// </summary>
        void _resetUpgradeSlot()
        {
            _clear(true);
            _updatedItem = null;
            if (_slotToUpgrade != null)
            {
                _slotToUpgrade.canDrag = true;
                _slotToUpgrade.itemImageAlpha = 1;
                _slotToUpgrade.cellType = _slotToUpgradeType;
                _slotToUpgradeType = Logic.GameEnum.eInventoryType.INVENTORY_TYPE_NONE;
                _slotToUpgrade = null;
            }
            if (_slotUpgrade != null)
            {
                _slotUpgrade.cellType = Logic.GameEnum.eInventoryType.INVENTORY_TYPE_NONE;
                _slotUpgrade.Item = null;
            }
        }

        /// <summary>
        /// The inventory performs the move from the upgrade slot, which still carries the source
        /// slot's type and index, before the slot is reset.
        /// </summary>
        void _getFromUpgrade(ItemSlotWidget to)
        {
            Logic.Item item = _slotUpgrade.Item;

            if (item == null || item.protoId <= 0 || item.type <= 0)
                return;

            if (_inventory != null && _slotUpgrade != null)
                _inventory.handleSlotDrag(_slotUpgrade, to);

            _resetUpgradeSlot();
        }

#endregion

        /// <summary>
        /// Destroys any open lab form first, so at most one exists after this call.
        /// </summary>
        public static LabForm Spawn()
        {
            LabForm form = Get();
            if (form != null)
                form.Destroy();
            form = Widget.Spawn<LabForm>();
            return form;
        }

        public static LabForm Get()
        {
            // Finds an open lab form through Form.Query, returning null if none is open.
            return Form.Query(form => form is LabForm) as LabForm;
        }

        protected override History.RestoreAction Store()
        {
            // Restoring from history spawns a fresh form; the previous slot contents are not kept.
            return new History.RestoreAction(() =>
            {
                Widget.Spawn<LabForm>();
                return true;
            });
        }

        public void showQuestAvatar(Logic.QuestAvatar questAvatar)
        {
            // Creates a quest button on each placeholder that QuestManager asks for, then
            // refreshes all buttons for this screen.
            if (Logic.QuestManager.needCreateTaskButton(SCREEN_LAB, _qbutton_q10.Name, _questsPlaces))
                Logic.QuestManager.addTaskQuestButton(_qbutton_q10, ref _questsPlaces);

            if (Logic.QuestManager.needCreateTaskButton(SCREEN_LAB, _qbutton_q11.Name, _questsPlaces))
                Logic.QuestManager.addTaskQuestButton(_qbutton_q11, ref _questsPlaces);
            Logic.QuestManager.updateTaskQuestButtonsOnForm(_questsPlaces, SCREEN_LAB);
        }

        public void clickQuestButton(Logic.TaskQuestData questData)
        {
            Logic.QuestManager.doClickTaskQuestButton(questData, _questsPlaces);
        }

        /// <summary>
        /// The touch blocker is created on first use at the form's current size and attached to it;
        /// toggling WantTouches and ConsumeTouches blocks or allows input to the controls below it.
        /// </summary>
        void LockControls(bool val)
        {
            _isUpgrading = val;
            if (_touch_locker==null)
            {
                _touch_locker = Widget.Spawn<Widget>();
                _touch_locker.Width = this.Width;
                _touch_locker.Height = this.Height;
                _touch_locker.AttachTo(this);
            }
            _touch_locker.WantTouches = val;
            _touch_locker.ConsumeTouches = val;
        }

        public void showUpgradeProgress()
        {
            // Reads the item from the source inventory slot and shows its stored progress toward
            // the next level, together with the current chance.
            if (_slotToUpgrade != null && _slotToUpgrade.Item != null)
            {
                Logic.Item item = _slotToUpgrade.Item;
                upgradeProgress.initUpgradeProgress(item.upr, 
                    item.getUpgradedLevel() + 1, _upgradeChance);
                _showProgress(true);

            }
        }

        void _showProgress(bool visible)
        {
            upgradeProgress.Visible = visible;
        }

        public Geom2d.Vector getBuffsGridPosition()
        {
            return _buffsPanel.getBuffsGridCenter();
        }

        public void lockUpdateAttributes(bool lockUpdate, bool success)
        {
            // Does nothing when the state is unchanged. Unlocking refreshes the attributes and,
            // after a success, starts the buffs panel's star effect.
            if (_lockUpdateAttributes == lockUpdate)
                return;

            _lockUpdateAttributes = lockUpdate;
            _buffsPanel.LockUpdate = lockUpdate;

            if (!lockUpdate)
            {
                _UpdateHeroAttributes();
                if (success)
                    _buffsPanel.startStarEffect();
            }
        }

        public void lockUpdateInventory(bool lockUpdate)
        {
            // Unlike lockUpdateAttributes there is no early return; it also sets the attribute
            // lock and always forwards the state to the inventory widget.
            _lockUpdateAttributes = lockUpdate;
            if (!lockUpdate)
            {
                _UpdateHeroAttributes();           
            }
            _inventory.lockUpdateInventory(lockUpdate);
        }

        public InventoryWidget getInventory()
        {
            return _inventory;
        }
    }
}
