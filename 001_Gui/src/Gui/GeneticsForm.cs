/*
 * A single-instance main form for the genetics lab: a device fills a flask with stem cells against
 * a server deadline, finished flasks go onto a shelf, and collected cells are added to the hero's
 * count. _OnConstructed wires the buttons, lays out the shelf through _setUpForm and listens for
 * genome points, stem cell data and server time. Each server tick turns the remaining time into
 * device progress; at zero it finishes the fill and sends a request through _makeRequest, which
 * may first pour into a new shelf flask. New stem cell data reaches _doCheckList, which starts the
 * next fill or unlocks the GUI, and two waiting flags keep ticks idle while a request is pending.
 */
using System;

using UnityEngine;

using Audio;
using Common;
using static GameCore;
using Logic;

using Event = Logic.Event;

using History = Gui.History;

namespace Gui
{
    public sealed class GeneticsForm : MainForm
    {
        /// <summary>
        /// Seconds spent animating the device to full before an acceleration request is sent.
        /// </summary>
        private const float _DEVICE_ANIM_FILL_TIME = 0.3f;

        /// <summary>
        /// Total flask slots; slots beyond the purchased count stemCellsData.sc get locked flasks,
        /// so with sc = 4 three locked flasks are added.
        /// </summary>
        private const int MAX_SLOTS_COUNT = 7;

        #region buildforms
        /// <summary>
        /// Set by Spawn and cleared in _OnDestroying; Spawn throws while it is set, so only one
        /// form exists at a time.
        /// </summary>
        static GeneticsForm instance = null;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Genetics/GeneticsForm");
        }
        #endregion

        #region labels
        [BindWidgetAttribute("label_talk")]
        private TextWidget _labelTalk;

        [BindWidgetAttribute("label_total")]
        private TextWidget _labelCount;

        [BindWidgetAttribute("label_price")]
        private TextWidget _labelPrice;
        #endregion

        #region buttons
        [BindWidgetAttribute("button_buy")]
        private ButtonWidget _buyBtn;

        [BindWidgetAttribute("button_accel")]
        private ButtonWidget _buyAccel;
        #endregion

        [BindWidgetAttribute("hero_stat_widget")]
        private HeroAttributesCellsWidget _statsWidget;		// виджет с количеством купленных статов.

        #region backlights
        [BindWidgetAttribute("right_lights_anim")]
        private AnimationWidget _rightPanelAnim;
        #endregion

        [BindWidgetAttribute("collect_button")]
        private ButtonWidget _collectBtn;

        [BindWidgetAttribute("device")]
        private GeneticsDeviceWidget _deviceWidget;

        [BindWidgetAttribute("shelf")]
        private GeneticsShelfWidget _shelf;

        [BindWidgetAttribute("label_time_left")]
        private TextWidget _lblTimeLeft;

        [BindWidgetAttribute("locking_fill")]
        private TouchAreaWidget _lockingFill;

        [BindWidgetAttribute("cells_changed_anim")]
        private ChangedAnimWidget _anim;

        [BindWidgetAttribute("genetics_doors")]
        private AnimationWidget _geneticDoors;

        /// <summary>
        /// Genome points data, refreshed on each points update and read by _fullUpdate for prices
        /// and the stats widget.
        /// </summary>
        private PointsData _dataPoints = null;
        /// <summary>
        /// Last recorded cell count; -1 means nothing recorded yet, so the first _updateCellsCount
        /// call only stores the value and plays no change animation.
        /// </summary>
        private int _heroCellsOld = -1;
        /// <summary>
        /// Set once a fill has finished or the shelf is full, so the server tick sends scf.list
        /// only once; cleared by _OnBeganProgress or when _setUpForm finds a fill still running.
        /// </summary>
        private bool _IsWaitingForPlace = false;
        /// <summary>
        /// True from sending a request until _doCheckList or _OnBeganProgress handles the result;
        /// while true, server ticks are ignored.
        /// </summary>
        private bool _IsWaitingForResponce = false;
        /// <summary>
        /// Tracks the door state so open and close calls act only when the state actually changes.
        /// </summary>
        private bool _GeneticDoorsClosed = false;

        /// <summary>
        /// Does nothing when the doors are already open; when forced, the door animation is reset
        /// and stopped instead of animated.
        /// </summary>
        private void _doorsOpen(bool force)
        {
            if (_GeneticDoorsClosed)
            {
                if (force)
                {
                    _geneticDoors.ResetAnimation();
                    _geneticDoors.Stop();
                }
                else
                {
                    // Проигрывается анимация по лейблу "open", поэтому проигрываем анимацию по лейблу "close" в обратном порядке, чтобы открыть двери.
                    Animations.ISymbol children = _geneticDoors.AnimObject.FindChild(Animations.SearchPath.Root);
                    children.CurLabel = "close";
                    children.Play(1, true); // Проигрывается в обратном порядке.
                }
                _GeneticDoorsClosed = false;
            }
        }

        /// <summary>
        /// Does nothing when the doors are already closed; when forced, the close label is played
        /// forward on the root symbol, otherwise the door animation is only reset.
        /// </summary>
        private void _doorsClose(bool force)
        {
            if (!_GeneticDoorsClosed)
            {
                if (force)
                {
                    Animations.ISymbol children = _geneticDoors.AnimObject.FindChild(Animations.SearchPath.Root);
                    children.CurLabel = "close";
                    children.Play(0, true); // Проигрывается в "нормальном" порядке.
                }
                else
                {
                    _geneticDoors.ResetAnimation();
                }
                _GeneticDoorsClosed = true;
            }
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_geneticDoors != null)
            {
                _geneticDoors.ViewRect = _geneticDoors.AnimObject.GetChildBBox(String.Empty);
            }

            if (_rightPanelAnim != null)
            {
                // Only the bg.core child's bounds are shown, and the effects symbol is reset and
                // started so the panel lights run from their first frame.
                _rightPanelAnim.ViewRect = _rightPanelAnim.AnimObject.GetChildBBox("bg.core");

                _rightPanelAnim.ResetAnimation();
                _rightPanelAnim.AnimObject.FindChild(new Animations.SearchPath("effects", 1)).Play();
            }

            _deviceWidget.stateChanged += _OnDeviceStateChanged;

            _buyBtn.pressed += (w) =>
                {
                    Widget.Spawn<GeneticsShopForm>();
                };
            _collectBtn.pressed += _OnCollectCells;
            _buyAccel.pressed += _OnAccelBtnPressed;

            SoundManager.PlayAmbientSound(SoundManager.AmbientType.Genetic);
            _dataPoints = GameData.getPointsData(PointsData.PointsType.TYPE_GENOME);
            _dataNotifier.addDataToListen(_dataPoints, _OnPointsUpdate);
            _setUpForm();
            // The stem cell listener is added only after _setUpForm has built the shelf from the
            // current stem cell data.
            _dataNotifier.addDataToListen(GameData.stemCellsData, _OnStemCellsChanged);
            // Runs with _heroCellsOld still -1, so the starting cell count is recorded without
            // animation.
            _fullUpdate();

            // A static event; the handler is removed in _OnDestroy so a closed form stops
            // receiving ticks.
            Logic.LogicSession.serverTimeEvent += _OnServerTime;

            if (_heroData != null)
            {
                _heroData.setConversionFlag(Logic.Tutorial.getConversionIdByName("open_genetic_shop_from_genom_form"), true);
            }

            Statistics.GlobalLogEvent.fireEvent("openForm", Statistics.FlurryStatistics.makeParamList("formName", GetType().ToString()));
        }

        /// <summary>
        /// Doors close only when the device is ready for a new flask but the shelf has no room;
        /// pouring leaves them as they are and every other stage opens them. The accelerate button
        /// is refreshed after every stage change.
        /// </summary>
        private void _OnDeviceStateChanged(GeneticsDeviceWidget w)
        {
            switch (w.Stage)
            {
                case GeneticsDeviceWidget.States.READY_TO_GO:
                    if (_shelf.SpaceAvailable() == false)
                    {
                        _doorsClose(false);
                    }
                    else
                    {
                        _doorsOpen(false);
                    }
                    break;
                case GeneticsDeviceWidget.States.POURING:
                    break;
                default:
                    _doorsOpen(false);
                    break;
            }
            _updateAccelerateButton();
        }

        /// <summary>
        /// Throws InvalidOperationException while a form exists; history restore calls this too, so
        /// the previous form must have passed _OnDestroying first.
        /// </summary>
        public static GeneticsForm Spawn()
        {
            if (instance != null)
            {
                throw new System.InvalidOperationException();
            }

            instance = Widget.Spawn<GeneticsForm>();
            return instance;
        }

        public static GeneticsForm Get()
        {
            return instance;
        }

        protected override void _OnDestroying()
        {
            instance = null;

            Statistics.GlobalLogEvent.fireEvent("closeForm", Statistics.FlurryStatistics.makeParamList("formName", GetType().ToString()));

            base._OnDestroying();
        }

        protected override void _OnDestroy()
        {
            Logic.LogicSession.serverTimeEvent -= _OnServerTime;
            base._OnDestroy();
        }

        protected override void _OnDestroyed()
        {
            // Genetics notifications are cleared once the form is gone.
            GameData.notificationData.clearNotification("cell");
            GameData.notificationData.clearNotification("cellFull");
            GameData.notificationData.clearNotification("cellCollect");
            base._OnDestroyed();
        }

        /// <summary>
        /// True makes the locking fill swallow touches and blocks closing by key or tap; false
        /// undoes both.
        /// </summary>
        public void LockGUI(bool value)
        {
            _lockingFill.ConsumeTouches = value;
            EscapeByKey = !value;
            EscapeByTap = !value;
        }

        /// <summary>
        /// A locked flask was pressed: a ruby purchase dialog priced at stemCellsData.sp is shown,
        /// and the pressed flask is passed on to _OnSlotBuyHandler with the answer.
        /// </summary>
        private void _OnLockPressed(ButtonWidget w)
        {
            MessageForm_CurrencyBalance.Show(String.Empty, String.Empty, String.Empty, (res) => _OnSlotBuyHandler(res, w))
                .setCurrencyText("YOU_HAVE_CURRENCY", GameRender.getCost(GameData.hero.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM, true))
                .setMessagePlainText(FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("GENETICS_BUY_FLASK"), 2))
                .setTitlePlainText(FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("SHOP_BUY_TITLE_2"), 4))
                .setActionPlainText(FormattedText.changeFontSize(GameRender.getColoredCost(GameData.stemCellsData.sp,
                                                                GameData.hero.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG, true, true, 0xFF0000u), 4))
                .setOkButtonSound("buy_shop");
        }

        private void _OnSlotBuyHandler(bool res, ButtonWidget w)
        {
            if (res)
            {
                // The balance is checked again on confirm; if reals are below sp the currency
                // purchase dialog opens instead.
                if (GameData.hero.reals < GameData.stemCellsData.sp)
                {
                    MessageForm.BuyReals(Strings.GetErrorTag(global::Logic.eErrors.NOT_ENOUGH_REALS));
                }
                else
                {
                    // Both waiting flags are set before the locked flask leaves the shelf, so
                    // server ticks stay idle until new data arrives; the predicate returns false,
                    // so scf.sbuy is sent without a pour.
                    _IsWaitingForResponce = true;
                    GameData.waitingStemCellsData = true;
                    LockGUI(true);
                    _shelf.RemoveFlask(w);
                    _makeRequest(() => false, "scf.sbuy");
                }
            }
        }

        private void _OnAccelBtnPressed(ButtonWidget w)
        {
            // Stars are compared with the current per-minute price; on shortfall the star purchase
            // dialog opens.
            if (GameData.hero.stars < _getAccelerationPrice())
            {
                MessageForm.BuyStars(Strings.GetErrorTag(global::Logic.eErrors.NOT_ENOUGH_STARS));
            }
            else
            {
                _IsWaitingForResponce = true;
                LockGUI(true);
                // The device is animated to full over _DEVICE_ANIM_FILL_TIME first; only then is
                // the fill finished and scf.acc sent, pouring into a new shelf flask when there is
                // room.
                _incAnimationProgress(1f, _DEVICE_ANIM_FILL_TIME, false, () =>
                {
                    GameData.waitingStemCellsData = true;
                    _deviceWidget.FillFinish();
                    _makeRequest(_shelf.SpaceAvailable, "scf.acc");
                });
            }
        }

        /// <summary>
        /// Price is stemCellsData.ap times whole minutes left, at least one: 150000 ms left is 2.5
        /// minutes, truncated to 2, so 2 × ap; 30000 ms or a finished fill costs 1 × ap.
        /// </summary>
        private int _getAccelerationPrice()
        {
            var diff = _getDiff(GameCore.LogicSession.serverTimeU);
            var span = TimeSpan.FromMilliseconds(diff);
            return GameData.stemCellsData.ap * Math.Max(1, (int)span.TotalMinutes);
        }

        private string _buildAccelerationPrice()
        {
            return FormattedText.changeFontSize(GameRender.getColoredCost(_getAccelerationPrice(), GameData.hero.stars, GameRender.CurrencyType.STARS, GameRender.IconSize.BIG, true, true, 0xFF0000u), 4);
        }

        /// <summary>
        /// With force the progress is set at once. Otherwise targets within 0.001 of 0 or 1 snap to
        /// them, and a per-frame function moves progress linearly from its current value to the
        /// target over duration seconds, returning false once the time has run out; onComplete is
        /// handed to ContinuousInvoke with it.
        /// </summary>
        private void _incAnimationProgress(float newValue, float duration, bool force, System.Action onComplete)
        {
            if (force)
            {
                _deviceWidget.Progress = newValue;
                return;
            }

            float time = 0f;
            float startV = _deviceWidget.Progress;

            if (Mathf.Abs(1 - newValue) < 0.001)
            {
                newValue = 1f;
            }

            if (Mathf.Abs(0 - newValue) < 0.001)
            {
                newValue = 0f;
            }

            System.Func<bool> func = () =>
            {
                time += Time.smoothDeltaTime;
                float value = Mathf.Clamp01(time / duration);
                _deviceWidget.Progress = startV + (newValue - startV) * value;
                return time < duration;
            };
            ContinuousInvoke.Enqueue(func, onComplete);
        }

        /// <summary>
        /// Adds nothing when the shelf is full; forced flasks jump straight to their slot, others
        /// slide there over 0.6 seconds.
        /// </summary>
        private void _addFlask(StemCellJarProto proto, bool force)
        {
            if (_shelf.SpaceAvailable())
            {
                NormalFlaskWidget w = Widget.Spawn<NormalFlaskWidget>();
                w.BottleProto = proto;
                _shelf.AddToShelf(w, 0.6f, !force);
            }
        }

        private void _OnCollectCells(ButtonWidget w)
        {
            if (_shelf.ReadyFlaskCount > 0)
            {
                _IsWaitingForResponce = true;
                // The amount must be read before CollectFlasks, which starts removing the normal
                // flasks.
                int amount = _shelf.GetCellsAmount();
                _shelf.CollectFlasks();
                // The count is raised locally before the server answers: with 40 stored and flasks
                // of 5 and 3, the stored count becomes 48 and the change animation plays +8
                // without the panel effect.
                _updateCellsCount(_heroCellsOld + amount, false);
                // Collecting sends scf.coll without a pour.
                _makeRequest(() => false, "scf.coll");
                _updateCollectButton();

                GameData.notificationData.clearNotification("cellCollect");
                GameData.notificationData.clearNotification("cellFull");
            }
        }

        private void _fullUpdate()
        {
            if (_dataPoints != null)
            {
                int cost = _dataPoints.cost;
                // A cost of 0 is shown as 10.
                if (cost == 0)
                {
                    cost = 10;
                }

                _labelTalk.Text = TextManager.Singleton.ParseAndFormat("GENETIC_TALK", FormattedText.getBold(FormattedText.changeFontSize(cost.ToString(), 2)))
                    + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS);

                _labelPrice.Text = TextManager.Singleton.ParseAndFormat("GENETIC_POINT_PRICE", FormattedText.getBold(FormattedText.getColored(FormattedText.changeFontSize(cost.ToString(), 2), 0xFFFFFFu))
                    + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS));

                if (_statsWidget != null)
                {
                    _statsWidget.PointsData = _dataPoints;
                    _statsWidget.HeroData = _heroData;
                }
            }

            if (_heroData != null)
            {
                // Counts coming from hero data play the panel effect when they increase.
                _updateCellsCount(_heroData.cells, true);
            }
        }

        /// <summary>
        /// Only a change from a recorded count animates. An increase with showEffect plays the
        /// effects symbol backwards from frame 1 and queues a command at its last frame that plays
        /// the change animation with the delta and restarts the symbol; a decrease, no effect or a
        /// missing symbol plays the change animation at once, so 40 to 35 plays -5 directly.
        /// </summary>
        private void _updateCellsCount(int newCellsCount, bool showEffect)
        {
            if (_heroCellsOld >= 0 && newCellsCount != _heroCellsOld)
            {
                bool isCellsIncreased = true;
                int deltaCellsCount = newCellsCount - _heroCellsOld;

                if (showEffect && deltaCellsCount > 0)
                {
                    var symbol = _rightPanelAnim.AnimObject.FindChild(new Animations.SearchPath("effects", 1));
                    if (symbol != null)
                    {
                        symbol.CurrentFrame = 1;
                        symbol.Play(1, true);
                        _rightPanelAnim.AnimObject.AttachCommand(
                                        new Animations.SearchPath("effects", 1),
                                        symbol.TotalFrames,
                                        new Animations.CommandRTDelegate((s) =>
                                        {
                                            _anim.PlayAnimation(deltaCellsCount);
                                            s.Play();
                                            return true;
                                        })
                        );

                        isCellsIncreased = false;
                    }
                }

                if (isCellsIncreased)
                {
                    _anim.PlayAnimation(deltaCellsCount);
                }
            }

            // The new count is stored even on the first call; the label text itself is built from
            // _heroData.cells.
            _heroCellsOld = newCellsCount;
            _labelCount.Text = TextManager.Singleton.ParseAndFormat("GENETIC_CELL_COUNT", FormattedText.getBold(FormattedText.getColored(FormattedText.changeFontSize("<br>" + _heroData.cells.ToString(), 2), 0xFFFFFFu))
                + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS));
        }

        /// <summary>
        /// Reloads genome points and redraws labels, stats and cell count.
        /// </summary>
        private bool _OnPointsUpdate(Event evt)
        {
            _dataPoints = GameData.getPointsData(PointsData.PointsType.TYPE_GENOME);
            _fullUpdate();
            return false;
        }

        protected override void _updateHero(HeroData hero)
        {
            _fullUpdate();
        }

        protected override History.RestoreAction Store()
        {
            // Restoring from history spawns a fresh form through Spawn.
            return new History.RestoreAction(() =>
            {
                Spawn();
                return true;
            });
        }

        private bool _OnStemCellsChanged(Event evt)
        {
            _doCheckList();
            return false;
        }

        /// <summary>
        /// Runs on every server time event; nothing happens without stem cell data or while a
        /// request is pending.
        /// </summary>
        private void _OnServerTime(DateTime stm)
        {
            if (null == GameData.stemCellsData)
            {
                return;
            }
            if (_IsWaitingForResponce || GameData.waitingStemCellsData)
            {
                return;
            }

            // Remaining fill time in milliseconds, never negative.
            long diff = _getDiff(Logic.LogicSession.DateTimeToUnixTime(stm));
            _updateTimeLabel(diff);
            _updateAccelerateButtonLabel();
            // Time left only advances the device; at zero the fill is finished and scf.list is
            // requested once, guarded by _IsWaitingForPlace, pouring into the shelf when there is
            // room.
            if (diff > 0)
            {
                float progress = _getProgress(diff);
                _deviceWidget.Progress = progress;
            }
            else
            {
                if (_IsWaitingForPlace == false)
                {
                    _IsWaitingForPlace = true;
                    _IsWaitingForResponce = true;
                    _deviceWidget.FillFinish();
                    _makeRequest(_shelf.SpaceAvailable, "scf.list");
                }
            }
        }

        /// <summary>
        /// The price label changes only while filling or ready; other stages keep the last text.
        /// </summary>
        private void _updateAccelerateButtonLabel()
        {
            if (_deviceWidget.Stage != GeneticsDeviceWidget.States.IN_PROGRESS
              && _deviceWidget.Stage != GeneticsDeviceWidget.States.READY_TO_GO) return;
            _buyAccel.Text = _buildAccelerationPrice();
        }

        /// <summary>
        /// Does nothing on a null predicate or empty query name. A true predicate first runs the
        /// device pour and only in its callback adds a flask with the device's proto, sends the
        /// query and refreshes the collect button; otherwise the query is sent at once. The
        /// predicate is evaluated when the request is made, not when the pour ends.
        /// </summary>
        private void _makeRequest(Func<bool> predicate, string req)
        {
            if (predicate == null || string.IsNullOrEmpty(req))
            {
                return;
            }

            if (predicate())
            {
                _deviceWidget.Pour(() =>
                {
                    GameData.waitingStemCellsData = true;
                    _addFlask(_deviceWidget.BootleProto, false);
                    GameCore.NetworkClient.SendQuery(req, null, true, 10.0);
                    _updateCollectButton();
                });
            }
            else
            {
                GameData.waitingStemCellsData = true;
                GameCore.NetworkClient.SendQuery(req, null, true, 10.0);
                _updateCollectButton();
            }
        }

        /// <summary>
        /// Uses the fill time of the last jar in the list: with fillTime 600 s and 150 s left,
        /// progress is (600 - 150) / 600 = 0.75. An empty list gives 0.
        /// </summary>
        private float _getProgress(long diff)
        {
            int diffSeconds = (int)(diff / 1000);
            var list = GameData.stemCellsData.jarsProtoList;
            if (list.Count > 0)
            {
                var value = list[list.Count - 1];
                return (value.fillTime - diffSeconds) * 1f / value.fillTime;
            }
            return 0f;
        }

        /// <summary>
        /// ft is in seconds and is scaled to milliseconds, so time is treated as milliseconds: ft
        /// 1000 and time 400000 give 1000000 - 400000 = 600000 ms left; a passed deadline gives 0.
        /// </summary>
        private long _getDiff(double time)
        {
            double ftMillis = GameData.stemCellsData.ft * 1000.0;
            if (ftMillis > time)
            {
                return (long)(ftMillis - time);
            }

            return 0;
        }

        /// <summary>
        /// Under 60 whole minutes all three flags are true: 3599999 ms is 59 minutes, while 3600000
        /// ms is 60 and turns them off.
        /// </summary>
        private void _updateTimeLabel(long time)
        {
            bool needMillis = false;
            if (time / 60000 < 60)
            {
                // еще минут меньше часа, покажем милисекунды!
                needMillis = true;
            }
            _lblTimeLeft.Text = TextHelper.MakeTimeDiff(time, needMillis, needMillis, needMillis);
        }

        /// <summary>
        /// Locked flasks go on first, then the device state is restored: if the last jar is still
        /// filling, the device jumps to the current progress with doors open; otherwise the doors
        /// close and the form waits for place. Finished jars then go onto the shelf without
        /// animation.
        /// </summary>
        private void _setUpForm()
        {
            int emptyCount = MAX_SLOTS_COUNT - GameData.stemCellsData.sc;
            for (int i = 0; i < emptyCount; i++)
            {
                _addLockedFlask();
            }

            if (GameData.stemCellsData.jarsProtoList != null)
            {
                int count = _slotsOnShelfFromResponseCount();
                if (count < GameData.stemCellsData.jarsProtoList.Count)
                {
                    var diff = _getDiff(GameCore.LogicSession.serverTimeU);
                    float progress = _getProgress(diff);
                    var proto = GameData.stemCellsData.jarsProtoList[GameData.stemCellsData.jarsProtoList.Count - 1];
                    _deviceWidget.FastGo(proto, progress);
                    _doorsOpen(true);
                    _IsWaitingForPlace = false;
                }
                else
                {
                    _doorsClose(true);
                    _IsWaitingForPlace = true;
                }

                for (int i = 0; i < count; i++)
                {
                    _addFlask(GameData.stemCellsData.jarsProtoList[i], true);
                }
            }
            _updateCollectButton();
            _updateTimeLabel(_getDiff(GameCore.LogicSession.serverTimeU));
            _updateAccelerateButtonLabel();
            _updateAccelerateButton();
        }

        private void _addLockedFlask()
        {
            LockedFlaskWidget w = Widget.Spawn<LockedFlaskWidget>();
            w.pressed += _OnLockPressed;
            _shelf.AddToShelf(w, 0f, false);
        }

        private void _updateCollectButton()
        {
            _collectBtn.SetState(_shelf.ReadyFlaskCount > 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
        }

        private void _updateAccelerateButton()
        {
            bool state = _deviceWidget.Stage == GeneticsDeviceWidget.States.IN_PROGRESS;
            _buyAccel.SetState(!state ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);
        }

        /// <summary>
        /// When the device is ready and the shelf has room, the last jar starts filling and the GUI
        /// unlocks only later in _OnBeganProgress; with an empty jar list nothing changes. In any
        /// other case the GUI unlocks here and the response flag clears, and a full shelf marks the
        /// form as waiting for place.
        /// </summary>
        private void _doCheckList()
        {
            if (_deviceWidget.Stage == GeneticsDeviceWidget.States.READY_TO_GO
                && _shelf.SpaceAvailable())
            {
                if (GameData.stemCellsData.jarsProtoList.Count > 0)
                {
                    _deviceWidget.Go(GameData.stemCellsData.jarsProtoList[GameData.stemCellsData.jarsProtoList.Count - 1], () => _OnBeganProgress());
                    _updateAccelerateButtonLabel();
                    _updateTimeLabel(_getDiff(GameCore.LogicSession.serverTimeU));
                }
            }
            else
            {
                if (_shelf.SpaceAvailable() == false)
                {
                    _IsWaitingForPlace = true;
                }
                _updateAccelerateButtonLabel();
                _updateTimeLabel(_getDiff(GameCore.LogicSession.serverTimeU));
                LockGUI(false);
                _IsWaitingForResponce = false;
            }
        }

        /// <summary>
        /// All listed jars are on the shelf except the last one while time is left, since that one
        /// is still in the device: 3 jars with time left gives 2.
        /// </summary>
        private int _slotsOnShelfFromResponseCount()
        {
            long diff = _getDiff(GameCore.LogicSession.serverTimeU);
            int count = GameData.stemCellsData.jarsProtoList.Count;
            if (diff > 0)
            {
                --count;
            }
            return count;
        }

        /// <summary>
        /// Called through Go's callback once a new fill is running, so all waiting ends.
        /// </summary>
        private void _OnBeganProgress()
        {
            _IsWaitingForResponce = false;
            LockGUI(false);
            _IsWaitingForPlace = false;
        }
    }
}
