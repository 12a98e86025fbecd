/*
 * Builds the main map HUD from the "Hud/HudForm" prototype and wires its buttons to open other
 * forms. It keeps the hero level, portrait, minigame cooldown timer and special-offer buttons up
 * to date. _OnConstructed sets up the handlers and subscribes to server-time ticks,
 * stored-hero-data updates and special-offer data changes, and _OnDestroy removes all three
 * subscriptions, so the two must stay paired. Static helpers reach the live instance through Get
 * and do nothing when no HUD exists, while Show replaces any existing instance.
 * SpecialOfferButtonWidget, spawned into the bonus stack, shows one offer, hides itself when the
 * offer becomes unavailable and opens the offer form when pressed.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using Platform = Config.Platform;
using Common;
using Animations;
using static AndroidJavaWrapper;
using Gui.Map;
using Gui.Studio;
using static GameCore;
using GameUtils;
using Logic;
#endregion

namespace Gui.Hud
{
    public sealed class HudForm : MainForm
    {
        /// <summary>
        /// Duration passed to EaseLookAt when the map pans to the fight button before the enemy
        /// search opens.
        /// </summary>
        private const float MAP_ANIM_TIME = 0.5f;
        /// <summary>
        /// Key under which the attack sequence shows and later hides the WaitForm, so both calls
        /// must use the same value.
        /// </summary>
        const string WAIT_PARAM = "attackWait";
        
        [BindWidget("hero_level_img")]
        ImageWidget   _heroLevelImg;
        [BindWidget("hero_level")]
        TextWidget _heroLevelLabel;


        [BindWidget("button_studio")]
        ButtonWidget _studioButton;
        [BindWidget("button_city")]
        ButtonWidget _cityButton;
        [BindWidget("button_musbox")]
        ButtonWidget _musboxButton;
        [BindWidget("musbox_timer_label")]
        TextWidget _musboxTimer;
        [BindWidget("minigame_price_widget")]
        Widget _musboxPriceWidget;
        [BindWidget("minigame_price_label")]
        TextWidget _musboxPriceLabel;
        [BindWidget("button_attack")]
        ButtonWidget _attackButton;
        [BindWidget("button_rating")]
        ButtonWidget _ratingButton;
        [BindWidget("button_notepad")]
        ButtonWidget _notepadButton;
        [BindWidget("button_settings")]
        ButtonWidget _settingsButton;
        [BindWidget("bonus_buttons")]
        StackWidget _bonusButtons;
        [BindWidget("musbox_lock")]
        ImageWidget _musboxLock;
        [BindWidget("button_acievements")]
        AchievementsButtonWidget _achievementsButton;
        
        [BindWidget("portrait_area")]
        Widget _portraitArea;
        /// <summary>
        /// Caches the last look drawn, so _UpdatePortrait rebuilds the portrait only when the
        /// hero's appearance differs from it.
        /// </summary>
        HeroLook _heroLook = new HeroLook();
        
        /// <summary>
        /// Buttons currently spawned for special offers; _updateOfferButtons keeps this list in
        /// step with the children it spawns in _bonusButtons.
        /// </summary>
        List<SpecialOfferButtonWidget> _specialOfferButtons = new List<SpecialOfferButtonWidget>();

        public HudForm()
        {
        }
        #region LastRegion
        /// <summary>
        /// Shared by all HUD instances: the region whose info form is reopened on restore. -1 means
        /// none, and only ids above zero are restored.
        /// </summary>
        static Int32 _lastShownRegionId = -1;

        /// <summary>
        /// The static helpers below act on the instance returned by Get and do nothing when no HUD
        /// is open.
        /// </summary>
        public static void InvalidateForm()
        {
            HudForm form = Get();
            if (form != null)
                form.Invalidate();
        }
        public static void UpdateClaimAchievementRewards()
        {
            HudForm form = Get();
            if ((form != null) && (form._achievementsButton != null))
                form._achievementsButton.UpdateClaimRewardCount();
        }
        public static void UpdateBonusButtons()
        {
            HudForm form = Get();
            if ((form != null) && (form._bonusButtons != null))
                form._bonusButtons.UpdateData(true);
        }

        /// <summary>
        /// Attaches press handlers to each bound button that exists, skipping buttons absent from
        /// the prototype. It is called once from _OnConstructed, and a second call would add every
        /// handler again.
        /// </summary>
        void _SetupButtonHandlers()
        {
            if (_cityButton != null)
            {
                _cityButton.pressed += (b) =>
                {
                    Widget.Spawn<CityButtonsForm>();
                };
            }
            if (_settingsButton != null)
            {
                _settingsButton.pressed += (b) =>
                {
                    Widget.Spawn<ProfileForm>();
                };
            }
            if (_notepadButton != null)
            {
                _notepadButton.pressed += (b) =>
                {
                    // Important mail takes priority: the notepad opens only when no important mail
                    // is pending.
                    if (GameData.importantMailCount > 0)
                    {
                        ImportantMailForm.show();
                    }
                    else
                    {
                        NotepadForm.Spawn();
                    }
                };
            }
            if (_studioButton != null)
                _studioButton.pressed += (b) => HaltForm.Visualize(() => { StudioForm.Spawn(); });
            if (_musboxButton != null)
            {
                _musboxButton.pressed += (b) => 
                {
                    // Below the required level the press only shows a message; OnUpdateData shows
                    // the lock icon under the same condition.
                    if (GameData.hero.lvl < HeroData.MINIGAME_REQUIRED_LEVEL)
                    {
                        MessageForm.WaitMusbox().setMessageText("STUDIO_MINIGAME_REQUIRED_LEVEL_MSG", HeroData.MINIGAME_REQUIRED_LEVEL);
                    }
                    else
                    {
                        // Cooldown left: the notification time is scaled by 1000 to server-time
                        // units, and a negative value means the free game is available again.
                        double time = GameData.notificationData.musboxGameTime * 1000d - GameCore.LogicSession.serverTimeU;
                        // A free or already running game opens directly. Otherwise a paid game is
                        // offered if MusBoxForm allows one, and if not, the purchase-limit error
                        // is shown.
                        if (time < 0 || MusBoxForm.IsGameInProcess)
                        {
                            HaltForm.Visualize(() => { MusBoxForm.Spawn(); });
                        }
                        else if (MusBoxForm.IsGamePossible)
                        {
                            string recharge = string.Empty;
                            if (MusBoxForm.PayCount > 0)
                            {
                                recharge = TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_RECHARGE_LIMITED", MusBoxForm.PayCount);
                            }
                            else
                            {
                                recharge = TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_RECHARGE_UNLIMITED");
                            }
                            recharge += "<br>" + TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_RECHARGE_PRICE");
                            // Supplies the composed recharge text for the "text_about_recharge"
                            // placeholder when the message template is formatted; other keys are
                            // left unresolved.
                            ContextKeyResolver rechargeResolver = (string key, ref string value, ref bool result) =>
                            {
                                if (key == "text_about_recharge") { value = recharge; result = true; }
                            };

                            // Confirmation dialog whose action button shows the 45-star cost;
                            // confirming calls _startMinigame, which checks the balance again. The
                            // same 45 also appears in _startMinigame and _updateMusBoxTimer, so
                            // change all three together.
                            MessageForm.Warning().setTitlePlainText(Gui.FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_TITLE"), 2))
                                .setMessagePlainText(Gui.FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_FOR_REAL", rechargeResolver), 2))
                                .setActionHandler(_startMinigame)
                                .setActionPlainText(Gui.FormattedText.changeFontSize(GameRender.getColoredCost(45, GameData.hero.stars, GameRender.CurrencyType.STARS, GameRender.IconSize.BIG, true, true, 0xFF0000u, true), 4));
                        }
                        else
                        {
                            MessageForm.Warning(Strings.GetErrorTag(eErrors.MATCH3_GAME_BUY_LIMIT));
                        }
                    }
                };
            }
            if (_attackButton != null)
            {
                _attackButton.pressed += (b) =>
                {
                    // Last step of the chain; when there is no map or no active fight button, it
                    // runs alone and the enemy search opens at once.
                    Action act = () =>
                    {
                        FindEnemyForm.Spawn();
                    };
                    MapForm mapForm = MapForm.Get();
                    if (mapForm != null)
                    {
                        FightButtonWidget fightButton = FightButtonSocket.GetActiveFightButton();
                        if (fightButton != null)
                        {
                            // Push actions in reversed order
                            ActionStack.Push(ref act, ()=>
                            {
                                WaitForm.hide(WAIT_PARAM);
                                WaitForm.EnableClock(true);
                            });
                            ActionStack.Push(ref act, (Action next) => { fightButton.StartFigthButtonAnimation(next); });
                            // Pans the map to the fight button's screen centre, converted to
                            // map-local coordinates, using the virtual screen height. The next
                            // step starts from the callback once the pan ends.
                            ActionStack.Push(ref act, (Action next) => { mapForm.EaseLookAt(mapForm.ScreenToLocal(fightButton.ScreenRect.Center), GuiScreenInfo.VirtualSize().y, MAP_ANIM_TIME, next); });
                            // Pushed last, so it runs first. The resulting order is: show the wait
                            // form with the clock off, pan to the fight button, play the button
                            // animation, hide the wait form and restore the clock, then open
                            // FindEnemyForm.
                            ActionStack.Push(ref act, ()=>
                            {
                                WaitForm.show(WAIT_PARAM);
                                WaitForm.EnableClock(false);
                            });
                        }
                    }
                    // Runs the composed chain, or only the enemy search when nothing was pushed.
                    act();
                };
            }
            if (_achievementsButton != null)
            {
                _achievementsButton.pressed += (b) =>
                {
                    AchievementsForm.Show();
                };
            }
            if (_ratingButton != null)
            {
                _ratingButton.pressed += (b) => 
                {
                    RatingForm.Spawn(RatingForm.RatingContentPage.Personal);
                };
            }

        }
        /// <summary>
        /// Dialog callback: when res is false nothing happens. With fewer than 45 stars it offers a
        /// star purchase instead of starting the game.
        /// </summary>
        private void _startMinigame(bool res)
        {
            if (res)
            {
                if (GameData.hero.stars < 45)
                {
                    MessageForm.BuyStars(Strings.GetErrorTag(eErrors.NOT_ENOUGH_STARS));
                }
                else
                {
                    HaltForm.Visualize(() => { MusBoxForm.Spawn(); });
                }
            }
        }
        #endregion
        #region override
        /// <summary>
        /// The HUD form neither wants nor consumes touches and is not closed by a tap.
        /// </summary>
        protected override void _Construct()
        {
            base._Construct();

            WantTouches = false;
            ConsumeTouches = false;
            EscapeByTap = false;
        }
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/HudForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _SetupButtonHandlers();
            // The map request and the text-quest hint run only once hero data is initialised.
            if (GameData.hero.isInited())
            {
                MapForm.RequestMapFromServer();
                TextQuestHelper.HintTextQuestResultFormSpawn();

            }
			if (GameData.specialOffers != null)
			{
				_updateOfferButtons(GameData.specialOffers);
			}
            // Resets the shared region id; because of this, Store copies the id before it calls
            // Show.
            setLastShowRegionInfo(-1);
            // Each server-time tick refreshes the minigame timer, and the immediate call below
            // fills the label before the first tick; _OnDestroy removes this handler.
            Logic.LogicSession.serverTimeEvent += _OnServerTime;
            _updateMusBoxTimer();

            GameData.storedHeroData.addEventListener((GameEvent)StoredHeroData.Events.UpdateEvent, _UpdateStoredHeroData);
            GameData.addDataChangeListener(DataEvent.SubType.SPECIAL_OFFER, _OnSpecialOfferChanged);
            
            // _heroData comes from the base form; when it is already initialised, the stored-data
            // handling runs once now instead of waiting for the first event.
            bool justConstructed = (_heroData != null) && _heroData.isInited();
            if (justConstructed)
            {
                _HandleStoredHeroDataUpdate();
            }
            Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Map);
        }

        protected override void OnEscape()
        {
            // Escape quits the app only on Android; on other platforms this override does nothing.
            if (Platform.Android)
            {
                GameApp.Quit();
            }
            
        }
        
        protected override void HideTaskQuestPanel()
        {
        }
        private bool _OnSpecialOfferChanged(Logic.DataEvent evt)
        {
            // Payloads of any other type are ignored, and the handler returns false in every case.
            if (evt.Data is List<SpecialOfferData>)
            {
                List<SpecialOfferData> offerList = (evt.Data as List<SpecialOfferData>);
                if (offerList != null)
                    _updateOfferButtons(offerList);
            }
            return false;
        }
        /// <summary>
        /// Matches a button to an offer by offerId; a button without data, or a null offer, never
        /// matches.
        /// </summary>
        private bool _findOfferPredicate(SpecialOfferButtonWidget b, SpecialOfferData offerData)
        {
            SpecialOfferData data = b.GetOfferData();
            if (data != null && offerData != null)
                return (data.offerId == offerData.offerId);
            return false;
        }
        /// <summary>
        /// Reconciles the offer buttons with the given list. Example: with buttons for offers A and
        /// B and a new list of B and C, A is absent under Except's default equality, so its button
        /// is destroyed. B's button is found by offerId and gets the new data, and C gets a newly
        /// spawned button in _bonusButtons.
        /// </summary>
        private void _updateOfferButtons(List<SpecialOfferData> offerList)
        {
            List<SpecialOfferData> oldOffers = _GetSpecialOfferDataFromWidgets(_specialOfferButtons);
            IEnumerable<SpecialOfferData> different = oldOffers.Except(offerList);
            foreach (SpecialOfferData data in different.ToList())
            {
                SpecialOfferButtonWidget oldButton = _specialOfferButtons.Find((b) => { return _findOfferPredicate(b, data); });
                if (oldButton != null)
                {
                    oldButton.Destroy();
                    _specialOfferButtons.Remove(oldButton);
                }
            }
            foreach (SpecialOfferData data in offerList)
            {
                SpecialOfferButtonWidget button = _specialOfferButtons.Find((b) => { return _findOfferPredicate(b, data); });
                if (button == null)
                {
                    button = _bonusButtons.SpawnChild<SpecialOfferButtonWidget>();
                    _specialOfferButtons.Add(button);
                }
                // Data is reassigned even on reused buttons, so the texture and availability
                // follow the latest offer values.
                button.SetSpecialOfferData(data);
            }
            _bonusButtons.InvalidateView();
        }
        /// <summary>
        /// Collects each button's current data in list order, keeping null entries; a null list
        /// gives an empty result.
        /// </summary>
        private List<SpecialOfferData> _GetSpecialOfferDataFromWidgets(List<SpecialOfferButtonWidget> list)
        {
            var dataList = new List<SpecialOfferData>();
            if (list != null)
            {
                foreach (var button in list)
                {
                    dataList.Add(button.GetOfferData());
                }
            }
            return dataList;
        }

        void _OnServerTime(DateTime time)
        {
            _updateMusBoxTimer();
        }
        void _updateMusBoxTimer()
        {
            // Milliseconds until the next free game. Example: if truncation leaves 125000, minutes
            // = 2, the remainder is 5000 and seconds = 5, so MakeTime receives 0, 2, 5.
            long time = GameData.notificationData.musboxGameTime * 1000L - GameCore.LogicSession.serverTimeL;
            if (time > 0 && !MusBoxForm.IsGameInProcess)
            {
                time = Utils.truncateTime(time);
                int minutes = (int)(time / 60000L);
                time = time % 60000L;
                int seconds = (int)(time / 1000L);
                _musboxTimer.Visible = true;
                _musboxTimer.Text = TextHelper.MakeTime(0, minutes, seconds);
                // The price widget is made visible only when a paid game is possible; only the
                // else branch hides it.
                if (MusBoxForm.IsGamePossible)
                {
                    _musboxPriceWidget.Visible = true;
                    _musboxPriceLabel.Text = 45 + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.MEDIUM);
                }
            }
            else
            {
                _musboxTimer.Text = string.Empty; 
                _musboxPriceWidget.Visible = false;
                _musboxTimer.Visible = false;
            }
        }


        protected override void _OnDestroy()
        {
            GameData.storedHeroData.removeEventListener((GameEvent)StoredHeroData.Events.UpdateEvent, _UpdateStoredHeroData);
            GameData.removeDataChangeListener(_OnSpecialOfferChanged);
            Logic.LogicSession.serverTimeEvent -= _OnServerTime;
            base._OnDestroy();
        }

        /// <summary>
        /// Returns the action that rebuilds the HUD when history restores it; after reopening the
        /// recorded region's info form, if any, the action returns true.
        /// </summary>
        protected override History.RestoreAction Store()
        {
            return () =>
            {
                // Copied before Show, because the new HUD's _OnConstructed resets the shared id to
                // -1.
                var lastShownRegionId = _lastShownRegionId;
                // Первым делом стоит показать Hud, чтобы инстанцирование следующих форм
                // происходило после обработки форм, активных до попытки входа на паузу.
                // Иначе некорректно работают IHintableForm при обработки после
                // скрытия некоторых форм DeinitOnInvisible = true.
                HudForm.Show();

                if (lastShownRegionId > 0)
                {
                    RegionData lastShownRegion = GameData.getRegion(lastShownRegionId);
                    if (lastShownRegion != null)
                    {
                        Widget.Spawn<RegionInfoForm>()
                            .Init(lastShownRegion);
                    }
                }

                return true;
            };
        }
        #endregion

        public static void setLastShowRegionInfo(Int32 regionId)
        {
            _lastShownRegionId = regionId;
        }

        /// <summary>
        /// Destroys any existing HUD before spawning, so Show leaves one HudForm alive and returns
        /// the new instance.
        /// </summary>
        public static HudForm Show()
        {
            HudForm form = Get();
            if (form != null)
                form.Destroy();

            form = Widget.Spawn<HudForm>();

            return form;
        }

        public static HudForm Get()
        {
            // Returns the HudForm found by Form.Query, or null when none is open.
            return Form.Query(form => form is HudForm) as HudForm;
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();
            if (_bonusButtons != null)
                _bonusButtons.InvalidateView();

            // The level label and its image show only for a hero whose level is above zero.
            _heroLevelLabel.Visible = ((GameData.hero != null) && (GameData.hero.lvl > 0));
            _heroLevelImg.Visible = _heroLevelLabel.Visible; 
            _heroLevelLabel.Text = GameData.hero.lvl.ToString();
            // The lock overlay on the minigame button shows while the hero is below the level that
            // the press handler also checks.
            _musboxLock.Visible = GameData.hero.lvl < HeroData.MINIGAME_REQUIRED_LEVEL;
            _UpdatePortrait();
        }

        /// <summary>
        /// Raises the city button's pressed event as a tap would, so the handler from
        /// _SetupButtonHandlers opens CityButtonsForm.
        /// </summary>
        public void PressCityButton()
        {
            if (_cityButton != null)
            {
                _cityButton.RaisePressedEvent();
            }
        }

        /// <summary>
        /// Redraws the hero portrait only when the look differs from the cached one. Old children
        /// are removed first, and if the unit cannot be unpacked the area stays empty.
        /// </summary>
        void _UpdatePortrait()
        {
            if (_portraitArea == null)
                return;

            if (_heroLook.isSameLook(GameData.hero))
                return;

            _heroLook.setLook(GameData.hero);

            _portraitArea.DestroyChilds();
            if (!GameRender.customizer.unpackUnit(GameData.hero))
                return;

            // The portrait is drawn 15% taller than the area, and its y position is then offset by
            // the same share of the area height. Example: an area 200 high gives a 230-high
            // snapshot whose y is reduced by 30.
            var titsAdjustment = 0.15f;
            var optSize = _portraitArea.Size;
            optSize.Height *= (1 + titsAdjustment);
            var snapshot = HumanPhotographer.Instance.DrawPortrait(
                    "stand",
                    (human) =>
                        {
                            var area = human.GetChildBBox("anims.head.face");
                            // Grows the face box by shares of its own width and height; the next
                            // line adds a further 15% of height on one side to match the taller
                            // snapshot.
                            area.Inflate(0.45f * area.Width, 0.45f * area.Width, 0.9f * area.Height, 0.30f * area.Height);
                            area.Inflate(0f, 0f, 0f, area.Height * titsAdjustment);
                            return area;
                        },
                    optSize,
                    GameRender.customizer.unitData
                );
            snapshot.Position = new Geom2d.Vector(snapshot.Position.x, snapshot.Position.y - _portraitArea.Size.Height * titsAdjustment);

            snapshot.AttachTo(_portraitArea);
        }
        /// <summary>
        /// Event wrapper that always returns false; the work happens in
        /// _HandleStoredHeroDataUpdate.
        /// </summary>
        private bool _UpdateStoredHeroData(Logic.Event evt)
        {
            _HandleStoredHeroDataUpdate();
            return false;
        }

        private void _HandleStoredHeroDataUpdate()
        {
            // Calls getChanges with argument 16; the returned object is not used here.
            GameData.storedHeroData.getChanges(16);
        }
    }

    /// <summary>
    /// Shows one special offer in the HUD bonus stack. HudForm._updateOfferButtons sets its data
    /// and reads it back to match buttons to offers.
    /// </summary>
    public class SpecialOfferButtonWidget : LeftPartBonusButton
    {
        private SpecialOfferData _specialOfferData;
        public void SetSpecialOfferData(SpecialOfferData data)
        {
            _specialOfferData = data;
            _updateButtonTexture();
            InvalidateData();
        }
        public SpecialOfferData GetOfferData()
        {
            return _specialOfferData;
        }
        private void _updateButtonTexture()
        {
            if (_specialOfferData != null)
            {
                // Loads the image from the offer's buttonUrl and treats it as two frame columns.
                // The widget is sized to one frame, doubled when the screen is not HD.
                _actionButton.Image = ResourceManager.Singleton.GetImage(_specialOfferData.buttonUrl);
                _actionButton.ImageCols = 2u;
                this.Size = _actionButton.Image.FrameSize * (GuiScreenInfo.IsHd() ? 1f : 2f);

            }
        }
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/SpecialOfferButtonWidget");
        }
        /// <summary>
        /// Visible only when the offer data exists and passes CheckAvailability. When a shown
        /// button turns unavailable, an open offer form for the same offerId is closed.
        /// </summary>
        protected override bool _visibilityCheck()
        {
            bool visibility = (_specialOfferData != null && _specialOfferData.CheckAvailability());
            if (Visible && !visibility)
            {
                _tryCloseSpecialOfferForm();
            }
            return visibility;
        }

        private void _tryCloseSpecialOfferForm()
        {
            SpecialOfferForm specialOfferForm = SpecialOfferForm.Get();
            if (specialOfferForm != null)
            {
                SpecialOfferData data = specialOfferForm.GetData();
                if (data != null && data.offerId == _specialOfferData.offerId)
                {
                    SpecialOfferForm.Close();
                }
            }
        }    
        
        protected override void _HandleActionButtonPress(ButtonWidget actionButton)
        {
            if (_specialOfferData != null)
            {
                // Countdown offers first ask the server for the current counter and recheck
                // availability after a successful reply; other offer types open the form directly.
                if (_specialOfferData.type == SpecialOfferData.SpecialOfferType.ItemCountDown)
                {
                    SpecialOfferHandler.RequestCounter( _specialOfferData.offerId ).addEventListener((Logic.Event evt) => 
                    {
                        NetworkQueryEvent msg = evt as NetworkQueryEvent;
                        if (msg != null && msg.isSuccess)
                        {
                            if (_specialOfferData.CheckAvailability())
                            {
                                Widget.Spawn<SpecialOfferForm>().SetData(_specialOfferData);
                            }
                            else
                            {
                                MessageForm.Warning("SPECIAL_OFFER_COUNT_LIMIT_REACHED");
                            }
                        }
                        // The listener returns true whether or not the query succeeded, and a
                        // failed query shows nothing.
                        return true;
                    });
                }
                else
                {
                    Widget.Spawn<SpecialOfferForm>().SetData(_specialOfferData);
                }
            }
        }
        /// <summary>
        /// Each timer tick reruns the visibility and state update inherited from
        /// LeftPartBonusButton.
        /// </summary>
        protected override void _onTimer(DateTime tm)
        {
            _UpdateState();
        }

        protected override void _UpdateText()
        {
            if (!Visible)
                return;

            if (_specialOfferData != null) 
            {
                // Milliseconds left before EndTime, scaled by 1000 to server-time units; hidden
                // buttons skip this update.
                var remainingTime =  _specialOfferData.EndTime * 1000d - GameCore.LogicSession.serverTimeU;
                _valueLabel.Text = _createTimeTextForLeftPanel(remainingTime);
            }
            else 
            {
                _valueLabel.Text = string.Empty;
            }
        }
    }
}
