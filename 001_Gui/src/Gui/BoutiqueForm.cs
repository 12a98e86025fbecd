/*
 * Runs the equipment shop screen, where the player picks an equipment class by tab, then a type
 * from a scrolling stack and a color from a stack or grid. The hero preview shows the pending
 * look, and the combined price of the pending picks is displayed. Worn items per class are kept in
 * the static _actual map and pending picks in the static _changes map, so they outlive a form
 * instance; reopening keeps earlier picks unless _init is told to reset them. Selecting a class
 * whose catalogue is not loaded sends a "get.equip" query, and _onEquipChange resumes once the
 * catalogue arrives. Buying sends the changed item ids, and on success writes them into the hero
 * data and resets the preview.
 */
using System.Collections.Generic;

using Geom2d;

using Audio;

using static Gui.History;

using Units;

using Logic;
using Logic.ProtocolModels;

namespace Gui
{
    public sealed class BoutiqueForm : MainForm
    {
        /// <summary>
        /// Tag for the shop-open statistics events, sent alone when the form opens and with the
        /// class name appended on each tab press.
        /// </summary>
        public static readonly string STATISTICS_SHOP_NAME = "Boutique";

        /// <summary>
        /// Tags of the two _equipSwitch layouts: TAB_EQUIP shows a type stack plus a color stack,
        /// and TAB_SKIN, used only for the skin class, shows just the color grid.
        /// </summary>
        private const string TAB_EQUIP = "equip";
        private const string TAB_SKIN = "skin";

        // beginning of widgets generated block

        [BindWidget("equip_tabs")] private ButtonGroupWidget _equipTabs = null;

        /// <summary>
        /// Placeholder whose size sets the rect of the spawned HeroWidget; the preview is attached
        /// to it.
        /// </summary>
        [BindWidget("widget_hero")] private Widget _heroWidgetArea = null;

        [BindWidget("button_reset")] private ButtonWidget _resetButton = null;

        /// <summary>
        /// Caption that is visible only when the pending changes include an item not yet purchased.
        /// </summary>
        [BindWidget("label_price_title")] private TextWidget _priceTextTitle = null;
        [BindWidget("label_price")] private TextWidget _priceText = null;

        [BindWidget("button_buy")] private ButtonWidget _buyButton = null;

        [BindWidget("switch_equip")] private SwitchWidget _equipSwitch = null;

        [BindWidget("equipstack")] private EquipScrollableStackWidget _equipStack = null;
        [BindWidget("equiparea")] private ScrollAreaWidget _equipArea = null;
        [BindWidget("equipbar")] private ScrollBarWidget _equipBar = null;
        
        [BindWidget("colorstack")] private ColorScrollableStackWidget _colorStack = null;
        [BindWidget("colorarea")] private ScrollAreaWidget _colorArea = null;
        [BindWidget("colorbar")] private ScrollBarWidget _colorBar = null;

        [BindWidget("colorgrid")] private ColorScrollableGridWidget _colorGrid = null;

        // end of widgets generated block

        private HeroWidget _heroWidget = null;

        private static UnitData.EquipClass defaultEquipClass = UnitData.EquipClass.hair;

        /// <summary>
        /// Static so that the last shown class survives closing the form; _init reopens this tab.
        /// </summary>
        private static UnitData.EquipClass currentEquipClass = defaultEquipClass;

        /// <summary>
        /// Worn item per class, rebuilt from _unitData by _resetChanges; it is the baseline that
        /// pending picks are compared and priced against.
        /// </summary>
        private static readonly Dictionary<UnitData.EquipClass, Logic.EquipData> _actual = new Dictionary<UnitData.EquipClass, Logic.EquipData>();
        /// <summary>
        /// Pending pick per class; resetChanges(false) keeps it, so picks made before the form
        /// closed are applied again when it reopens.
        /// </summary>
        private static readonly Dictionary<UnitData.EquipClass, Logic.EquipData> _changes = new Dictionary<UnitData.EquipClass, Logic.EquipData>();

        /// <summary>
        /// Hero id recorded on the first open; a different current hero makes _OnConstructed
        /// discard pending picks.
        /// </summary>
        private static int _lastKnownHeroId = 0;
        /// <summary>
        /// The hero's real look, copied from the customizer in _updateHero; _resetChanges restores
        /// _unitData from it.
        /// </summary>
        private UnitData _heroUnitData = null;

        /// <summary>
        /// Catalogue of the shown class; it is tracked so that its EQUIP_UPDATE listener can be
        /// removed when the class changes or the form is destroyed.
        /// </summary>
        private EquipClassData _currentEquip;
        /// <summary>
        /// Working look that list entries are built against and that _updateChanges dresses through
        /// the customizer.
        /// </summary>
        private UnitData _unitData;

        /// <summary>
        /// Per-currency sums of unpurchased changed items, recomputed by _updateChanges and again
        /// by the buy handler.
        /// </summary>
        private int totalMoney;
        private int totalStars;
        private int totalReals;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("BoutiqueForm");
        }

        protected override void _OnConstructed()
        {
            if (_lastKnownHeroId == 0)
                _lastKnownHeroId = GameData.hero.id;

            bool heroSwitched = (_lastKnownHeroId != GameData.hero.id);

            if (_equipTabs != null)
                _equipTabs.pressed += _HandleEquipTabPress;     
               
            if (_heroWidgetArea != null)
            {
                if (_heroWidget == null)
                {
                    _heroWidget = Spawn<HeroWidget>(delegate(HeroWidget heroWidget)
                    {
                        heroWidget.Rect = new Rect(Vector.Empty, _heroWidgetArea.Size);
                        heroWidget.Action = "stand";
                        heroWidget.Align = HeroWidget.HeroAlign.CENTER;
                    });

                    // Limits the preview's view to the bounding box of the hero object's "anims"
                    // child.
                    _heroWidget.ViewRect = _heroWidget.HeroObject.GetChildBBox("anims");
                }

                if (_heroWidget != null)
                    _heroWidget.AttachTo(_heroWidgetArea);
            }

            // Each stack needs its area and scroll bar set before it can scroll.
            _equipStack.SetArea(_equipArea);
            _equipStack.SetScroll(_equipBar);

            _colorStack.SetArea(_colorArea);
            _colorStack.SetScroll(_colorBar);

            _resetButton.pressed += _resetButton_pressed;
            _buyButton.pressed += _buyButton_pressed;

            _equipStack.selected += _equipStack_selected;
            _colorStack.selected += _colorStack_selected;
            _colorGrid.selected += _colorGrid_selected;

            // Both look objects must exist before _init runs, because _resetChanges copies
            // _heroUnitData into _unitData.
            _heroUnitData = new UnitData();

            _unitData = new UnitData();

            base._OnConstructed();

            SoundManager.PlayAmbientSound(SoundManager.AmbientType.Boutique);

            UpdateData();

            // heroSwitched decides whether pending picks from an earlier visit are dropped or
            // reapplied.
            _init(heroSwitched);

            Statistics.GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME);
        }

        protected override void _OnDestroy()
        {
            // Passing null destroys each list's snapshots, since initSnapshots returns null for a
            // null list.
            _equipStack.SetEquips(null);
            _colorStack.SetEquips(null);
            _colorGrid.SetEquips(null);

            if (_heroWidget != null)
            {
                _heroWidget.Destroy();
                _heroWidget = null;
            }

            if (_currentEquip != null)
                _currentEquip.removeEventListener(GameEvent.EQUIP_UPDATE, _onEquipChange);

            base._OnDestroy();

            // The render target pool is also cleared on every class switch in _showEquip.
            UnityRenderTargetPool.Instance.Clear();
        }

        /// <summary>
        /// Unpacks GameData.hero into the shared customizer, keeps the result as the real-look
        /// baseline and shows it on the preview; _unitData is left unchanged until _resetChanges
        /// runs.
        /// </summary>
        protected override void _updateHero(HeroData hero)
        {
            base._updateHero(hero);

            GameRender.customizer.unpackUnit(GameData.hero);
            _heroUnitData.copy(GameRender.customizer.unitData);
            _heroWidget.unitData = GameRender.customizer.unitData;
            _heroWidget.updateUnitData(true);
            _heroWidget.HeroObject.playEyesAnim();
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();

            _updateCur();
        }

        private void _HandleEquipTabPress(ButtonWidget equipTab)
        {
            // The tab tag is parsed case-insensitively as an EquipClass name; a tag that is not a
            // name throws from Enum.Parse.
            UnitData.EquipClass tabClass = (UnitData.EquipClass)System.Enum.Parse(typeof(UnitData.EquipClass), equipTab.Tag, true);
            _showEquip(tabClass);
            Statistics.GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME + ":" + tabClass.ToString());
        }

        /// <summary>
        /// Swaps the EQUIP_UPDATE listener to the new class catalogue. An unloaded catalogue gets a
        /// listener and a server query, while a loaded one builds the lists at once.
        /// </summary>
        private void _selectClass(UnitData.EquipClass equipClass)
        {
            EquipClassData equipData = GameData.getEquip(equipClass);
            if (_currentEquip != equipData)
            {
                if (_currentEquip != null)
                    _currentEquip.removeEventListener(GameEvent.EQUIP_UPDATE, _onEquipChange);

                _currentEquip = equipData;
            }
               
            if (_currentEquip != null)
            {
                if (!_currentEquip.isInited())
                {
                    _currentEquip.addEventListener(GameEvent.EQUIP_UPDATE, _onEquipChange);

                    GetEquipRequestProtocolModel model = new GetEquipRequestProtocolModel();
                    // The enum value goes to the protocol field as a signed byte.
                    model.equipClass = (sbyte)(byte)equipClass;
                    GameCore.NetworkClient.SendQuery("get.equip", model);
                }
                else
                {
                    _initEquip(_currentEquip);
                }
            }
        }

        /// <summary>
        /// Rebuilds the lists once the catalogue that raised the event reports it is loaded; it
        /// returns true only in that case.
        /// </summary>
        private bool _onEquipChange(Event evt)
        {
            EquipClassData equipData = evt.owner as EquipClassData;
            if (equipData != null && equipData.isInited())
            {
                _initEquip(equipData);
                return true;
            }
            return false;
        }

        /// <summary>
        /// In the equip layout, builds one stack entry per type and selects the one matching the
        /// look now shown, falling back to the first. In the skin layout, it goes straight to the
        /// colors of the current type.
        /// </summary>
        private void _initEquip(EquipClassData equipData)
        {
            // The current type is read from whichever look the preview last showed.
            int curTypeNum = _heroWidget.unitData.getEquipType(equipData.equipClass);

            EquipTypeData curType = equipData.findType(curTypeNum);
            
            // An unknown type is only logged: the equip layout then marks no entry as current, and
            // the skin layout shows no colors because _selectType returns.
            if (curType == null)
            {
                Log.e(("Unknown equip: " + equipData.equipClass.ToString() + " , " + curTypeNum), new object[] { });
            }

            if (_equipSwitch.ActiveTag == TAB_EQUIP)
            {
                EquipItemData curData = null;
                List<EquipItemData> equips = new List<EquipItemData>();
                foreach (EquipTypeData equipType in equipData.types)
                {
                    bool discount = false;

                    // The type's first item stands for the whole type; a type whose getFirst
                    // returns null gets no entry.
                    EquipData equip = equipType.getFirst(null);
                    if (equip != null)
                    {
                        // The type shows a discount sticker if any of its colors has a discount.
                        foreach (EquipData eqp in equipType.equips)
                        {
                            if (eqp.discount > 0)
                            {
                                discount = true;
                                break;
                            }
                        }

                        EquipItemData equipItemData = new EquipItemData(equipData.equipClass, equip, _unitData, curType != null && curType.typeNum == equip.typeNum, discount, false);

                        equips.Add(equipItemData);

                        if (equipItemData.current)
                            curData = equipItemData;
                    }
                }

                _equipStack.SetEquips(equips);
                if (curData == null && equips.Count > 0)
                    curData = equips[0];
                if (curData != null)
                {
                    _equipStack.SelectItem(curData);
                    _equipStack.ShowItem(curData, StackWidget.StackAlign.Center);
                }

            }
            else
            {
                _selectType(curType);
            }
        }

        private void _equipStack_selected(EquipItemData data)
        {
            _onEquip(data);
        }

        private void _onEquip(EquipItemData equipItemData)
        {
            EquipData curEquip = equipItemData.equip;

            // Resolves the type of the tapped entry in the current class and lists its colors.
            EquipTypeData curType = _currentEquip.findType(curEquip.typeNum);

            _selectType(curType);
        }

        /// <summary>
        /// Builds the color entries of one type. An entry is flagged current when it equals the
        /// worn item in _actual, and its purchased flag comes from the item data.
        /// </summary>
        private void _selectType(EquipTypeData equipTypeData)
        {
            if (equipTypeData == null)
                return;

            UnitData.EquipClass equipClass = _currentEquip.equipClass;

            // The item of this type that _unitData holds, if any, decides which color entry starts
            // out selected.
            EquipData curSelectedEquip = equipTypeData.findEquip(_unitData, equipClass);
            EquipData equip = _actual.ContainsKey(equipClass) ? _actual[equipClass] : null;

            EquipItemData curColorData = null;
            bool first = true;

            List<EquipItemData> colors = new List<EquipItemData>();
            foreach (EquipData color in equipTypeData.equips)
            {
                EquipItemData colorItemData = new EquipItemData(equipClass, color, _unitData, color.equal(equip, true), color.discount > 0, color.purchased);

                colors.Add(colorItemData);

                // Example: colors A, B and C with _unitData holding B selects B; with no item of
                // this type held, A is selected; with an item held that matches none, nothing is
                // selected.
                if (curSelectedEquip == null && first)
                {
                    curColorData = colorItemData;
                }
                else if (curSelectedEquip != null && curSelectedEquip.equal(color, true))
                {
                    curColorData = colorItemData;
                }

                first = false;
            }

            if (_equipSwitch.ActiveTag == TAB_EQUIP)
            {
                _colorStack.SetEquips(colors);
                _colorStack.SelectItem(curColorData);
                _colorStack.ShowItem(curColorData, StackWidget.StackAlign.Center);
            }
            else
            {
                _colorGrid.SetEquips(colors);
                _colorGrid.SelectItem(curColorData);
            }
        }

        private void _colorStack_selected(EquipItemData colorItemData)
        {
            _onColor(colorItemData);
        }

        private void _colorGrid_selected(EquipItemData colorItemData)
        {
            _onColor(colorItemData);
        }

        /// <summary>
        /// A color pick becomes the pending change for the shown class, which refreshes the preview
        /// and the price.
        /// </summary>
        private void _onColor(EquipItemData colorItemData)
        {
            EquipData equip = colorItemData.equip;

            if (_currentEquip != null && equip != null)
                _setChange(_currentEquip.equipClass, equip);
        }

        private void _showEquip(UnitData.EquipClass equipClass)
        {
            UnityRenderTargetPool.Instance.Clear();

            bool skinClass = (equipClass == UnitData.EquipClass.skin);

            // The skin class gets the grid layout, and every other class gets the two stacks.
            _equipSwitch.Switch(skinClass ? TAB_SKIN : TAB_EQUIP);

            _selectClass(equipClass);

            // Recorded after selecting, so that _init and a reopened form return to this class.
            currentEquipClass = equipClass;
        }

        private void _setChange(UnitData.EquipClass equipClass, EquipData equip)
        {
            // Null items and the NONE class are ignored, so they never enter _changes.
            if (equip != null && equipClass != UnitData.EquipClass.NONE)
            {
                _changes[equipClass] = equip;
                _updateChanges();
            }
        }

        /// <summary>
        /// Static so that it can run without a form, as _onSuccessEquip does after the form is
        /// gone; it always drops the worn baseline and drops pending picks only on request.
        /// </summary>
        static public void resetChanges(bool resetPending)
        {
            _actual.Clear();

            if (resetPending)
                _changes.Clear();
        }

        /// <summary>
        /// Restores the working look to the hero's and rebuilds _actual from it for each enum
        /// value, skipping classes with no item. It then reapplies the pending picks.
        /// </summary>
        private void _resetChanges(bool resetPending)
        {
            resetChanges(resetPending);

            _unitData.copy(_heroUnitData);

            foreach (UnitData.EquipClass equipClass in System.Enum.GetValues(typeof(UnitData.EquipClass)))
            {
                EquipData equip = EquipData.from(equipClass, _unitData);
                if (equip != null)
                    _actual[equipClass] = equip;
            }

            _updateChanges();
        }

        /// <summary>
        /// Dresses _unitData through the customizer, class by class over _actual, with the pending
        /// item where it differs from the worn one and with the worn item otherwise. A pending pick
        /// for a class missing from _actual is neither applied nor priced.
        /// </summary>
        private void _updateChanges()
        {
            UnitCustomizer uc = Logic.GameRender.customizer;
            uc.unitData = _unitData;

            totalMoney = 0;
            totalStars = 0;
            totalReals = 0;

            bool update = false;
            bool buy = false;
            foreach (UnitData.EquipClass equipClass in _actual.Keys)
            {
                EquipData equip = _changes.ContainsKey(equipClass) ? _changes[equipClass] : null;
                EquipData equip2 = _actual[equipClass];

                // Example: worn hair in color 1 and a pending unpurchased color 2 costing 50 money
                // give totalMoney 50, buy true and the "buy" label. If color 2 is already
                // purchased, the button reads "wear" and no price is shown.
                if (equip != null && !equip.equal(equip2, true))
                {
                    if (!equip.purchased)
                    {
                        totalMoney += equip.money;
                        totalStars += equip.stars;
                        totalReals += equip.reals;

                        buy = true;
                    }

                    uc.applyEquip(equip, equipClass);
                    update = true;
                }
                else
                {
                    uc.applyEquip(equip2, equipClass);
                }
            }

            if (_priceText != null)
            {
                // Joins the nonzero totals with spaces, so 50 money and 2 stars read "50", the
                // money icon, a space, "2" and the star icon; no totals leave it empty.
                string priceText = string.Empty;
                if (totalMoney > 0)
                    priceText = priceText + totalMoney + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.BIG);
                if (totalStars > 0)
                {
                    if (priceText.Length > 0)
                        priceText += " ";
                    priceText = priceText + totalStars + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
                }
                if (totalReals > 0)
                {
                    if (priceText.Length > 0)
                        priceText += " ";
                    priceText = priceText + totalReals + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG);
                }
                _priceText.Text = priceText;
            }
            if (_priceTextTitle != null)
            {
                _priceTextTitle.Visible = buy;
            }

            if (_buyButton != null)
            {
                // The button is enabled only when some class differs from what is worn.
                _buyButton.SetState(update ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

                _buyButton.TextId = buy ? "EQUIP_LABEL_BUY" : "EQUIP_LABEL_WEAR";
            }

            _heroWidget.unitData = _unitData;
            _heroWidget.updateUnitData(true);
            _heroWidget.HeroObject.playEyesAnim();

            // The customizer is reset only after the preview has taken the dressed _unitData.
            uc.reset();
        }

        private void _resetButton_pressed(ButtonWidget widget)
        {
            // The reset button always discards pending picks.
            _init(true);
        }

        /// <summary>
        /// Clears the price, rebuilds the baseline, presses the tab of the saved class and shows
        /// that class.
        /// </summary>
        private void _init(bool resetPendingChanges)
        {
            if (_priceText != null)
                _priceText.Text = string.Empty;

            if (_priceTextTitle != null)
            {
                _priceTextTitle.Visible = false;
            }

            _resetChanges(resetPendingChanges);

            UnitData.EquipClass equipClass = currentEquipClass;
            _equipTabs.PressedButtonTag = equipClass.ToString();
            _showEquip(equipClass);
        }

        /// <summary>
        /// Rebuilds the lists on a data update, but only when the shown catalogue is already
        /// loaded.
        /// </summary>
        private void _updateCur()
        {
            if (_currentEquip != null && _currentEquip.isInited())
            {
                _initEquip(_currentEquip);
            }
        }

        /// <summary>
        /// Totals are recomputed over the _changes keys; picks equal to the worn item are skipped,
        /// and each other pick adds its id to the request.
        /// </summary>
        private void _buyButton_pressed(ButtonWidget widget)
        {
            totalMoney = 0;
            totalStars = 0;
            totalReals = 0;

            List<int> changes = new List<int>();
            foreach (UnitData.EquipClass equipClass in _changes.Keys)
            {
                EquipData equip = _changes[equipClass];
                EquipData equip2 = _actual.ContainsKey(equipClass) ? _actual[equipClass] : null;

                if (equip != null && !equip.equal(equip2, true))
                {
                    if (!equip.purchased)
                    {
                        totalMoney += equip.money;
                        totalStars += equip.stars;
                        totalReals += equip.reals;
                    }

                    changes.Add(equip.id);
                }
            }

            HeroData hero = GameData.hero;
            // With no changes, nothing happens. Otherwise money, stars and reals are checked in
            // that order, and the first shortfall shows its message instead of sending the
            // request.
            if (changes.Count > 0)
            {
                if (hero.money < totalMoney)
                {
                    MessageForm.ErrorByCode(eErrors.UPDATE_NOT_ENOUGH_MONEY);
                }
                else if (hero.stars < totalStars)
                {
                    MessageForm.BuyStars(Common.Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_STARS));
                }
                else if (hero.reals < totalReals)
                {
                    MessageForm.BuyReals(Common.Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS));
                }
                else
                {
                    UpdateHeroEquipRequestProtocolModel model = new UpdateHeroEquipRequestProtocolModel();

                    model.ids = changes;

                    ClientMsg msg = GameCore.NetworkClient.SendQuery("update.equip", model);
                    msg.addEventListener(_onSuccessEquip);
                }
            }
        }

        /// <summary>
        /// On success, writes each pending pick's type and color into the hero's slots for its
        /// class, resets the equipment data, notifies the hero and rebuilds the form. A failed
        /// query changes nothing, and it returns true either way.
        /// </summary>
        public bool _onSuccessEquip(Event evnt)
        {
            NetworkQueryEvent query = evnt as NetworkQueryEvent;
            if (query.isSuccess)
            {
                HeroData hero = GameData.hero;

                foreach (UnitData.EquipClass equipClass in _changes.Keys)
                {
                    EquipData equip = _changes[equipClass];
                    if (equip != null && equipClass != UnitData.EquipClass.NONE)
                    {
                        hero.equip[UnitData.class2id(equipClass)] = equip.typeNum;
                        hero.colors[UnitData.class2id(equipClass)] = equip.color;
                    }
                }

                GameData.resetEquip();

                hero.notify();

                // No preview widget means the form has been destroyed, so only the static state is
                // cleared.
                if (_heroWidget != null)
                    _init(true);
                else
                    resetChanges(true);
            }

            return true;
        }

        protected override RestoreAction Store()
        {
            // Restoring respawns the form; the static state brings back its class and pending
            // picks.
            return new RestoreAction(() =>
            {
                Spawn<BoutiqueForm>();
                return true;
            });
        }
    }
}
