/*
 * Runs a step-by-step tutorial overlay. Static entry points (TryStart, SetConversion, Update,
 * UpdateTaskQuestState, tryStartForOpendForms) either start a tutorial description by spawning one
 * shared TutorialForm, or pass form-open, form-close and conversion events to the one already
 * running. The running instance holds a current description and a current snap.
 * _setCurrentDescription resets all per-snap state; OnUpdateData then finds the snap's form,
 * target widgets and touchable widgets once, and OnLateUpdate rechecks them every frame and
 * redraws the arrows, the dimming fill and the message box. Target widgets are subscribed to
 * static handlers that report actions to _tryActivateNextSnap, which moves on to nextSnap, then to
 * nextPart, and finally to _activateNewGroup, which destroys the form and looks for another
 * tutorial to start. While a modal snap is active, HandleTouch and HandleGesture pass input only
 * to target and touchable widgets.
 */
using System;
using System.Collections.Generic;
using static GameCore;

namespace Gui
{
    /// <summary>
    /// The running form is reached through the static _instance field. The static event handlers
    /// below check that field instead of capturing the form, so they do nothing once _OnDestroying
    /// has cleared it.
    /// </summary>
    public sealed class TutorialForm : HeroForm
    {
        /// <summary>
        /// Passed as the last argument of MapForm.EaseLookAt when _initMapAnimation pans the map to
        /// the highlighted widgets.
        /// </summary>
        private const float MAP_ANIM_TIME = 0.5f;

        /// <summary>
        /// Dimming overlay with holes cut around each shown arrow's rect, inflated by 8 on every
        /// side. While it is visible, _updateSelect hides _fill, so only one of the two dims the
        /// screen.
        /// </summary>
        [BindWidget( "fill_outer_rect")]
        private HoledFillWidget _fillOuterRect;
        /// <summary>
        /// Full-screen dim used while the target widgets are hidden, and after the holed fill goes
        /// away unless the snap sets hideFillAfter.
        /// </summary>
        [BindWidget( "fill")]
        private FillWidget _fill;
        /// <summary>
        /// Container that every spawned TutorialSelectWidget is attached to.
        /// </summary>
        [BindWidget("arrows")]
        private Widget _arrows;

        /// <summary>
        /// Arrow widgets. In Arrows mode index i belongs to _currentWidgets[i]; in Arrow mode only
        /// index 0 is used, around the union of all targets.
        /// </summary>
        private List<TutorialSelectWidget> _selectWidgets = new List<TutorialSelectWidget>();
        /// <summary>
        /// Created by OnUpdateData when the snap has showMessageBox, and destroyed by
        /// _setCurrentDescription on every snap change.
        /// </summary>
        private TutorialMessageBoxWidget _messageBox = null;

        /// <summary>
        /// True while the highlight should not be shown: targets not visible yet, the current form
        /// not fully faded in, the touch action already done, or other visible forms open over an
        /// allowAll snap. It controls the fill, the hide flag passed to the arrows, and whether
        /// touchable widgets get forwarded touches.
        /// </summary>
        private bool _hideFormWidgets = true;

        /// <summary>
        /// Exists exactly while the message box is visible. _updateVisibility creates and destroys
        /// it, and _setCurrentDescription destroys it on snap change.
        /// </summary>
        private Magnifier _magnifierController = null;

        /// <summary>
        /// False until the first snap of a description has been set up. While false, OnUpdateData
        /// can skip a description whose conversion flag is already set; later snaps of the same
        /// description are not skipped this way.
        /// </summary>
        private bool _isDescriptionInited;
        /// <summary>
        /// Guards the one-time setup in OnUpdateData, and gates all per-frame work in OnLateUpdate.
        /// _setCurrentDescription clears it for each new snap.
        /// </summary>
        private bool _isSnapInited;
        /// <summary>
        /// Cleared at the end of snap setup, so the first late update afterwards recounts the forms
        /// open above _currentForm.
        /// </summary>
        private bool _isOpendFormsInited;
        /// <summary>
        /// Set when a FormOpen snap's action happened but its stopConversionId flag was not yet on.
        /// A later Conversion action then advances even though the snap's actionType is FormOpen.
        /// </summary>
        private bool _isWaitingConversion;
        /// <summary>
        /// Set once the snap's action has fired. While it is set, _updateVisibility stops
        /// recomputing, so _hideFormWidgets stays true and the highlight stays hidden.
        /// </summary>
        private bool _isTouchActionCompleate;
        /// <summary>
        /// Set by _handleWrongTouch. Snaps with ShowAfterWrongTouch keep their highlight hidden
        /// until this becomes true.
        /// </summary>
        private bool _wrongTouch;
        /// <summary>
        /// When a description starts, the description object itself is assigned here as its first
        /// snap; later snaps come from nextSnap.
        /// </summary>
        private Logic.Tutorial.SnapData _currentSnap;
        private Logic.Tutorial.TutorialDescription _currentDescription;
        /// <summary>
        /// Form searched for target and touchable widgets. OnUpdateData and OnLateUpdate look it up
        /// again by the snap's formTypeName when it is null or destroyed.
        /// </summary>
        private Form _currentForm;
        /// <summary>
        /// Number of live forms in front of _currentForm that are not in _ignoredFormes or in the
        /// snap's ignore list; any nonzero value makes HandleTouch forward nothing.
        /// </summary>
        private int _openedFormsCount;
        /// <summary>
        /// Counted like _openedFormsCount but against _ignoredVisibleFormes. For allowAll snaps a
        /// nonzero value hides the highlight.
        /// </summary>
        private int _openedVisibleFormsCount;
        /// <summary>
        /// Deferred advance requested by _tryContinue when the snap's next form closes. It is
        /// consumed in OnLateUpdate after visibility is updated, and cancelled if the current form
        /// shows up again in _updateOpenedForms.
        /// </summary>
        private bool _canActivateNextSnap;
        /// <summary>
        /// Deferred end of the group requested by _addClosedForm, consumed in OnLateUpdate.
        /// </summary>
        private bool _canActivateNewGroup;
        /// <summary>
        /// One-shot request to pan the map to the targets. It is raised when targets are (re)found,
        /// and consumed the first time _updateVisibility shows them.
        /// </summary>
        private bool _startMapAnimation;
        /// <summary>
        /// Widget that received the Begin touch. It gets every later touch of that gesture, even
        /// off its bounds, until End or Break.
        /// </summary>
        private Widget _touchedWidget;
        private bool _isTouched;

        /// <summary>
        /// Pairs a found widget with the WidgetInfo entry that matched it. info.offset deflates the
        /// highlight rect in _getCurrentWidgetRect, and info.arrowDirection gives the per-widget
        /// arrow in Arrows mode.
        /// </summary>
        private class TutorialWidget
        {
            public Widget widget;
            public Logic.Tutorial.SnapData.WidgetInfo info;

            public TutorialWidget(Widget widget, Logic.Tutorial.SnapData.WidgetInfo info)
            {
                this.widget = widget;
                this.info = info;
            }
        };
        /// <summary>
        /// Targets whose events advance the snap. ShopSlot snaps add both the buy button and the
        /// slot, so the list can hold more entries than the snap has widget infos.
        /// </summary>
        private List<TutorialWidget> _currentWidgets = new List<TutorialWidget>();
        /// <summary>
        /// Extra widgets that receive forwarded touches without being highlighted. Only end-drag
        /// snaps subscribe to these, and through them a drop on the wrong slot ends the group.
        /// </summary>
        private List<Widget> _touchableWidgets = new List<Widget>();
        /// <summary>
        /// Ability slots subscribed to onChangeState, kept so _releaseCurrentWidgets can
        /// unsubscribe them.
        /// </summary>
        private List<BattleAbilitySlot> _battleAbilitySlots = new List<BattleAbilitySlot>();

        /// <summary>
        /// True while the current gesture is still a tap. Any Move or Break touch, or a Begin with
        /// nonzero extent, clears it; HandleGesture resets it to true after use.
        /// </summary>
        private bool _isTapGesture = true;
        /// <summary>
        /// Touch type recorded while the snap is not an end-drag snap. During end-drag snaps,
        /// touches that hit no valid target are forwarded with this stored type instead of their
        /// own (End by default).
        /// </summary>
        private TouchType _lastTouchType = TouchType.End;

        /// <summary>
        /// Places the form on the Tutorial layer and clears _consumeTouches. Touches reach the
        /// covered widgets through the explicit forwarding in HandleTouch.
        /// </summary>
        public TutorialForm()
        {
            _layer = Layer.Tutorial;
            _consumeTouches = false;
        }

        /// <summary>
        /// A button variant is spawned only when the snap has a button type, and only that variant
        /// is wired to _onArrowButtonAction.
        /// </summary>
        private TutorialSelectWidget _spawnTutorialSelectWidget(Logic.Tutorial.ArrowDirection arrowDirection, Logic.Tutorial.TutorialButtonType buttonType, bool isSmall)
        {
            bool isButton = buttonType != Logic.Tutorial.TutorialButtonType.None;
            TutorialSelectWidget widget = TutorialSelectWidget.Spawn(arrowDirection, isButton, isSmall);
            if (isButton)
            {
                widget.ButtonPressedSubscribe(_onArrowButtonAction);
            }
            widget.AttachTo(_arrows);
            return widget;
        }

        /// <summary>
        /// Opens the screen that goes with the tapped arrow button. The switch reads the button
        /// type of the current description, while the arrow itself was spawned from the current
        /// snap's button type. Most cases defer the spawn through HaltForm.Visualize.
        /// </summary>
        private void _onArrowButtonAction(ButtonWidget arrowButton)
        {
            switch (_currentDescription.buttonType)
            {
                case Logic.Tutorial.TutorialButtonType.Letter:
                    // With important mail pending the mail form opens; otherwise the notepad opens
                    // on its events tab, guarded against a null spawn.
                    if (Logic.GameData.importantMailCount > 0)
                    {
                        HaltForm.Visualize(() => { ImportantMailForm.show(); });
                    }
                    else
                    {
                        HaltForm.Visualize(() =>
                        {
                            NotepadForm notepad = NotepadForm.Spawn();
                            if (notepad != null) notepad.selectEventsTab();
                        });
                    }
                    break;

                case Logic.Tutorial.TutorialButtonType.FreeTicket:
                case Logic.Tutorial.TutorialButtonType.Pandora:
                case Logic.Tutorial.TutorialButtonType.Gift:
                    HaltForm.Visualize(() =>
                    {
                        StudioForm.Spawn();
                    });
                    break;

                case Logic.Tutorial.TutorialButtonType.DaylyXp:
                    HaltForm.Visualize(() =>
                    {
                        StudioForm studio = StudioForm.Spawn();
                        studio.openBar();
                    });
                    break;

                case Logic.Tutorial.TutorialButtonType.Plus:
                    HaltForm.Visualize(() =>
                    {
                        StudioForm studio = StudioForm.Spawn();
                        studio.openGym();
                    });
                    break;

                case Logic.Tutorial.TutorialButtonType.Genetics:
                    GeneticsForm.Spawn();
                    break;

                case Logic.Tutorial.TutorialButtonType.Vip:
                    Widget.Spawn<VIPForm>();
                    break;

                case Logic.Tutorial.TutorialButtonType.Defend:
                case Logic.Tutorial.TutorialButtonType.Lose:
                    HaltForm.Visualize(() =>
                    {
                        NotepadForm notepad = NotepadForm.Spawn();
                        if (notepad != null) notepad.selectFightsTab();
                    });
                    break;

                case Logic.Tutorial.TutorialButtonType.LevelUp:
                    TrainingForm.Spawn();
                    break;

                case Logic.Tutorial.TutorialButtonType.MusBox:
                    HaltForm.Visualize(() =>
                    {
                        MusBoxForm.Spawn();
                    });
                    break;

                case Logic.Tutorial.TutorialButtonType.Club:
                    GroupClubForm.Spawn();
                    break;

                case Logic.Tutorial.TutorialButtonType.GroupWar:
                    // The war form opens only when war info exists and its status is War;
                    // otherwise GroupForm opens for the hero's group with page argument 4.
                    if (Logic.GameData.heroGroup.warInfo != null && Logic.GameData.heroGroup.warInfo.status == Logic.WarInfo.Status.War)
                    {
                        WarForm.show(Logic.GameData.heroGroup.warInfo.id);
                    }
                    else
                    {
                        GroupForm.Spawn(Logic.GameData.hero.grId, 4);
                    }
                    break;

                case Logic.Tutorial.TutorialButtonType.GroupMessage:
                    GroupForm.Spawn(Logic.GameData.hero.grId, 1);
                    break;

                case Logic.Tutorial.TutorialButtonType.Group:
                    RatingForm.Spawn(RatingForm.RatingContentPage.Group);
                    break;

                case Logic.Tutorial.TutorialButtonType.Flag:
                    // Looks up the current fight region; if it is not found, nothing opens.
                    Logic.RegionData region = Logic.GameData.getRegion(Logic.GameData.curFightRegion.RegionId);
                    if (region != null)
                    {
                        var regionInfoForm = Widget.Spawn<RegionInfoForm>();
                        regionInfoForm.Init(region);
                    }
                    break;

                case Logic.Tutorial.TutorialButtonType.Roulette:
                    Gameplay.GameplayStatics.Roulette.Display();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The one running tutorial. _startTutorial sets it, and _OnDestroying clears it. Every
        /// static entry point and event handler checks it before acting.
        /// </summary>
        private static TutorialForm _instance = null;
        /// <summary>
        /// Last conversion bit array received. SetConversion XORs each new array against it to find
        /// which bits changed.
        /// </summary>
        private static int[] _conversion = null;
        /// <summary>
        /// Set by the first _activateNewGroup call, which is the only one that raises
        /// tutorialFinished; later groups finish silently.
        /// </summary>
        public static bool isMainTutorialFinished = false;

        /// <summary>
        /// Form types left out of _openedVisibleFormsCount. The match is on the exact runtime type,
        /// so subclasses are counted. Hint, wait and halt forms are listed here but not in
        /// _ignoredFormes, so they block touches without hiding the highlight.
        /// </summary>
        private static System.Type[] _ignoredVisibleFormes = { typeof(TutorialForm), typeof(Hud.HudForm), typeof(Map.MapForm), typeof(TaskQuests.TaskQuestPanel), typeof(TaskQuests.TaskQuestNotification), typeof(CommonHintForm), typeof(AbilityHintForm), typeof(ItemHintForm), typeof(Form), typeof(WaitForm), typeof(HaltForm), typeof(InventoryUseButton), typeof(RewardEffectsForm) };
        /// <summary>
        /// Form types left out of _openedFormsCount, again by exact type. ChatForm is ignored here
        /// but not in the visible list, so an open chat hides an allowAll highlight without
        /// blocking forwarded touches.
        /// </summary>
        private static System.Type[] _ignoredFormes = { typeof(TutorialForm), typeof(Hud.HudForm), typeof(Map.MapForm), typeof(TaskQuests.TaskQuestPanel), typeof(TaskQuests.TaskQuestNotification), typeof(ChatForm), typeof(InventoryUseButton), typeof(RewardEffectsForm) };

		/// <summary>
		/// Static, so subscribers attach before any tutorial exists. Handlers receive the instance
		/// that is being destroyed.
		/// </summary>
		private static event System.Action<TutorialForm> _tutorialFinished = null;
		public static event System.Action<TutorialForm> tutorialFinished
		{
			add { _tutorialFinished += value; }
			remove { _tutorialFinished -= value; }
		}

        /// <summary>
        /// Does nothing when no tutorial is running.
        /// </summary>
        public static void ForceUpdateState()
        {
            if (_instance != null) _instance.UpdateData(true);
        }

        /// <summary>
        /// Any age other than Destroying or Destroyed counts as alive, so forms still being
        /// constructed are included in queries.
        /// </summary>
        private static bool IsFormAlive(Form form)
        {
            return form.GetAge() != Age.Destroying && form.GetAge() != Age.Destroyed;
        }

        private static bool IsFormDestroyed(Form form)
        {
            return form.GetAge() == Age.Destroyed;
        }

        /// <summary>
        /// A form may show when its layer is at or below TaskQuestPanel, at or above Message, when
        /// no tutorial data is loaded, when no tutorial is running, or when the running snap allows
        /// it. For example, a form on a layer between those bounds is held back during a modal snap
        /// unless it is the snap's next form.
        /// </summary>
        public static bool CanShow(Form activeForm)
        {
            return activeForm.Layer <= Layer.TaskQuestPanel || activeForm.Layer >= Layer.Message || Logic.Tutorial.tutorialDescriptions == null || _instance == null || _instance._canActivateForm(activeForm);
        }

        /// <summary>
        /// Events raised by the tutorial form itself are ignored. A running tutorial treats the
        /// event as progress on its current snap; otherwise each description is tried as a new
        /// start.
        /// </summary>
        public static void TryStart(Logic.Tutorial.ActionType actionType, Form activeForm)
        {
            if (Logic.Tutorial.tutorialDescriptions != null && activeForm != _instance)
            {
                if (_instance != null)
                {
                    _instance._tryContinue(actionType, activeForm);
                }
                else
                {
                    _tryStart(actionType, activeForm);
                }
            }
        }

        /// <summary>
        /// Descriptions are tried in list order and the first one whose canStart returns non-null
        /// is started, so list order sets priority.
        /// </summary>
        private static bool _tryStart(Logic.Tutorial.ActionType actionType, Form activeForm)
        {
            foreach (var description in Logic.Tutorial.tutorialDescriptions)
            {
                Logic.Tutorial.TutorialDescription readyToStart = description.canStart(activeForm, actionType, Logic.GameData.hero);
                if (_startTutorial(readyToStart, activeForm))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Id 0 means no stop condition and always passes. A nonzero id fails while the hero is not
        /// loaded.
        /// </summary>
        private bool _checkConversion(int stopConversionId)
        {
            return stopConversionId == 0 ||
                (Logic.GameData.hero != null && Logic.GameData.hero.checkConversionFlag(stopConversionId));
        }

        /// <summary>
        /// The snap's own form is not counted; finding it among the forms in front cancels a
        /// pending deferred advance. Otherwise each counter goes up unless its own ignore list or
        /// the snap's ignore list covers the form. A ChatForm, for example, raises only
        /// _openedVisibleFormsCount.
        /// </summary>
        private void _addOpenedForm(Form activeForm)
        {
            bool isCurrentForm = _currentSnap.isCurrentForm(activeForm);
            bool isIgnoredForm = _isIgnoredForm(activeForm) || _currentSnap.isIgnoreForm(activeForm);
            bool isIgnoredVisibleForm = _isIgnoredVisibleForm(activeForm) || _currentSnap.isIgnoreForm(activeForm);
            
            if (isCurrentForm || !isIgnoredForm || !isIgnoredVisibleForm)
            {
                if (!isCurrentForm)
                {
                    if (!isIgnoredForm) ++_openedFormsCount;
                    if (!isIgnoredVisibleForm) ++_openedVisibleFormsCount;
                }
                else
                {
                    _canActivateNextSnap = false;
                }
            }
        }

        /// <summary>
        /// Requests the end of the group when the snap's own form closes during an allowAll snap,
        /// provided either the touch action has not completed or the snap waits for something other
        /// than FormOpen or FormClose.
        /// </summary>
        private void _addClosedForm(Form activeForm)
        {
            bool isCurrentForm = _currentSnap.isCurrentForm(activeForm);
            if (isCurrentForm && _currentSnap.allowAll &&
                (!_isTouchActionCompleate || (_currentSnap.actionType != Logic.Tutorial.ActionType.FormOpen &&
                                              _currentSnap.actionType != Logic.Tutorial.ActionType.FormClose)))
            {
                if (isCurrentForm)
                {
                    _canActivateNewGroup = true;
                }
            }
        }

        /// <summary>
        /// A matching FormOpen of the next form advances at once. A matching FormClose only sets a
        /// deferred flag, and only when the stop conversion is met. Any other open or close
        /// recounts the forms in front, and a close may also end an allowAll group.
        /// </summary>
        private void _tryContinue(Logic.Tutorial.ActionType actionType, Form activeForm)
        {
            bool isNextForm = _currentSnap.isNextForm(activeForm);
            if (_currentSnap.actionType == actionType && isNextForm)
            {
                if (actionType == Logic.Tutorial.ActionType.FormOpen)
                {
                    _tryActivateNextSnap(actionType, activeForm);
                }
                else if (actionType == Logic.Tutorial.ActionType.FormClose && _checkConversion(_currentSnap.stopConversionId))
                {
                    _canActivateNextSnap = true;
                }
            }
            else if (actionType == Logic.Tutorial.ActionType.FormOpen && !isNextForm)
            {
                _updateOpenedForms();
            }
            else if (actionType == Logic.Tutorial.ActionType.FormClose)
            {
                _updateOpenedForms();
                _addClosedForm(activeForm);
            }
        }

        /// <summary>
        /// A null description returns false and changes nothing. The existing instance is reused
        /// when present, and the active form becomes the starting _currentForm.
        /// </summary>
        private static bool _startTutorial(Logic.Tutorial.TutorialDescription readyToStart, Form activeForm)
        {
            if (readyToStart != null)
            {
                if (_instance == null)
                {
                    _instance = Widget.Spawn<TutorialForm>();
                }
                _instance._setCurrentDescription(readyToStart, null, activeForm);
                _instance.SetHeroData(Logic.GameData.hero);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first non-null array is only stored. Later arrays are compared index by index over
        /// the shorter length. Example: stored {5}, new {7}; 5 XOR 7 gives diff {2}, which counts
        /// as a change. Entries past the stored length stay in diff unchanged but cannot mark a
        /// change. A null array clears the stored copy, so the next call only stores again.
        /// </summary>
        public static void SetConversion(int[] conversion)
        {
            if (conversion != null)
            {
                if (_conversion != null)
                {
                    int[] diff = (int[])conversion.Clone();
                    int minLength = Math.Min(diff.Length, _conversion.Length);
                    bool different = false;
                    for (int i = 0; i < minLength; ++i)
                    {
                        diff[i] ^= _conversion[i];
                        different |= diff[i] != 0;
                    }

                    if (different)
                    {
                        Logic.Tutorial.trySendNewConvertionsStatistics(diff);
                        
                        // A running tutorial only checks whether its own stop conversion bit is
                        // among the changes. With no tutorial running, the changed bits are
                        // offered to each description until one starts.
                        if (_instance != null)
                        {
                            if (_instance._currentSnap.stopConversionId != 0 && GameUtils.Utils.isBitOn(diff, _instance._currentSnap.stopConversionId))
                            {
                                _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Conversion, null);
                            }
                        }
                        else
                        {
                            foreach (var description in Logic.Tutorial.tutorialDescriptions)
                            {
                                Logic.Tutorial.TutorialDescription readyToStart = description.canStartConversion(diff);
                                if (_startTutorial(readyToStart, null))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // A copy is stored so the next call compares against this snapshot even if the
                // caller later changes its array.
                _conversion = (int[])conversion.Clone();
            }
            else
            {
                _conversion = null;
            }
        }

        /// <summary>
        /// Polls the open forms for a startable tutorial each call, but only while none is running.
        /// </summary>
        public static void Update()
        {
            if (_instance == null)
            {
                tryStartForOpendForms();
            }
        }

        /// <summary>
        /// Keeps the base handling and the tap tracking first, then, for modal snaps, forwards the
        /// touch by hand to target and touchable widgets, because the modal tutorial form sits over
        /// them.
        /// </summary>
        public override void HandleTouch(Touch touch)
        {
            base.HandleTouch(touch);

            if (_isTapGesture)
            {
                switch (touch.type)
                {
                    case TouchType.Begin:
                        // A Begin starts a tap only when its extent is zero; Move and Break turn
                        // the gesture into a non-tap for the rest of it.
                        _isTapGesture = touch.extent == 0.0f;
                        break;
                    case TouchType.Move:
                    case TouchType.Break:
                        _isTapGesture = false;
                        break;
                }
            }

            // The position is converted to screen space once; each receiving widget converts it
            // back to its own local space.
            Geom2d.Vector touchPosition = LocalToScreen(touch.position);

            if (!_isTouched)
                _isTouched = true;

            // Nothing is forwarded with no snap, during allowAll snaps (the covered forms get
            // touches normally), or while another counted form is open in front.
            if (_currentSnap == null || _currentSnap.allowAll || _openedFormsCount > 0) return;

            // With no targets found, touches are neither forwarded nor treated as wrong.
            if (_currentWidgets.Count > 0)
            {
                TouchType actualTouchType = touch.type;
                // During an end-drag snap, a touch keeps its own type only if it hits a target
                // and, while a drag is running, that target is the drag destination. Otherwise it
                // is forwarded with the stored type.
                if (_currentSnap.widgetType == Logic.Tutorial.WidgetType.EndDragItem || _currentSnap.widgetType == Logic.Tutorial.WidgetType.EndDragEmptySlot)
                {
                    actualTouchType = _lastTouchType;
                    for (int i = 0; i < _currentWidgets.Count; ++i)
                    {
                        if ((!ItemSlotWidget.DragStarted || _currentWidgets[i].widget == ItemSlotWidget.DragDst) && _currentWidgets[i].widget.HitTest(touchPosition))
                        {
                            actualTouchType = touch.type;
                        }
                    }
                }
                else
                {
                    _lastTouchType = touch.type;
                }

                bool handled = false;
                bool capturedHere = false;

                // Every hit, visible, touch-accepting target gets the touch. The captured widget
                // is skipped here because the block below feeds it, and a Begin makes the hit
                // widget the captured one.
                for (int i = 0; i < _currentWidgets.Count; ++i)
                {
                    if (_currentWidgets[i].widget.worldVisible && _currentWidgets[i].widget.WantTouches && _currentWidgets[i].widget != _touchedWidget && _currentWidgets[i].widget.HitTest(touchPosition))
                    {
                        if (actualTouchType == TouchType.Begin)
                        {
                            _touchedWidget = _currentWidgets[i].widget;
                            capturedHere = true;
                        }
                        Touch tutorialTouch = new Touch()
                        {
                            type = actualTouchType,
                            position = _currentWidgets[i].widget.ScreenToLocal(touchPosition),
                            extent = touch.extent,
                        };
                        _currentWidgets[i].widget.HandleTouch(tutorialTouch);
                        handled = true;
                    }
                }

                // Touchable widgets are skipped for AreaByTypeName snaps once the highlight is
                // shown. The !handled condition stops at the first hit, and a touch already taken
                // by a target never reaches them.
                if (_currentSnap.touchableWidgetType != Logic.Tutorial.TouchableWidgetType.AreaByTypeName || _hideFormWidgets)
                {
                    for (int i = 0; i < _touchableWidgets.Count && !handled; ++i)
                    {
                        if (_touchableWidgets[i].worldVisible && _touchableWidgets[i].WantTouches && _touchableWidgets[i] != _touchedWidget && _touchableWidgets[i].HitTest(touchPosition))
                        {
                            if (actualTouchType == TouchType.Begin)
                            {
                                _touchedWidget = _touchableWidgets[i];
                                capturedHere = true;
                            }
                            Touch tutorialTouch = new Touch()
                            {
                                type = actualTouchType,
                                position = _touchableWidgets[i].ScreenToLocal(touchPosition),
                                extent = touch.extent,
                            };
                            _touchableWidgets[i].HandleTouch(tutorialTouch);
                            handled = true;
                        }
                    }
                }

                // capturedHere keeps a Begin from reaching the newly captured widget twice. The
                // capture is released after the End or Break is delivered.
                if (_touchedWidget != null && !capturedHere)
                {
                    Touch tutorialTouch = new Touch()
                    {
                        type = actualTouchType,
                        position = _touchedWidget.ScreenToLocal(touchPosition),
                        extent = touch.extent,
                    };
                    _touchedWidget.HandleTouch(tutorialTouch);
                    handled = true;
                    if (tutorialTouch.type == TouchType.End || tutorialTouch.type == TouchType.Break)
                    {
                        _touchedWidget = null;
                    }
                }

                // A touch that reached no widget counts as a wrong touch.
                if (!handled)
                {
                    _handleWrongTouch();
                }
            }
        }

        /// <summary>
        /// Only ShowAfterWrongTouch snaps react. Clearing _isTouchActionCompleate lets
        /// _updateVisibility run again, so the highlight appears on the next late update.
        /// </summary>
        public void _handleWrongTouch()
        {
            if(_currentSnap.visibilityType == Logic.Tutorial.VisibilityType.ShowAfterWrongTouch)
            {
                _wrongTouch = true;
                _isTouchActionCompleate = false;
            }
        }

        /// <summary>
        /// At the end of each gesture a tap is handled first, then the tap flag is reset for the
        /// next gesture. The gesture is then passed to visible targets and, with the same
        /// AreaByTypeName rule as touches, to touchable widgets.
        /// </summary>
        public override void HandleGesture()
        {
            base.HandleGesture();

            if (_isTapGesture)
                _HandleTap();
            
            _isTapGesture = true;

            _isTouched = false;

            // Unlike HandleTouch, this does not check _openedFormsCount, so gestures still reach
            // targets while other forms are open in front.
            if (_currentSnap == null || _currentSnap.allowAll) return;
            
            if (_currentWidgets.Count > 0)
            {
                for (int i = 0; i < _currentWidgets.Count; ++i)
                {
                    if (_currentWidgets[i].widget.worldVisible)
                        _currentWidgets[i].widget.HandleGesture();
                }
                
                if (_currentSnap.touchableWidgetType != Logic.Tutorial.TouchableWidgetType.AreaByTypeName || _hideFormWidgets)
                {
                    for (int i = 0; i < _touchableWidgets.Count; ++i)
                    {
                        if (_touchableWidgets[i].worldVisible)
                            _touchableWidgets[i].HandleGesture();
                    }
                }
            }
        }
        

        /// <summary>
        /// Loads the prototype named after this class.
        /// </summary>
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto(typeof(TutorialForm).Name);
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
        }

        /// <summary>
        /// Clearing _instance lets the next start spawn a fresh form, and makes the static handlers
        /// ignore late events from old widgets.
        /// </summary>
        protected override void _OnDestroying()
        {
            base._OnDestroying();
            _instance = null;
        }

        /// <summary>
        /// Message-type snaps advance on any tap while their message box is visible. The snap's
        /// conversion flag is set before advancing, as the message box's own callback does.
        /// </summary>
        private void _HandleTap()
        {
            if (_currentSnap != null && (_currentSnap.snapType == Logic.Tutorial.SnapType.Message || _currentSnap.snapType == Logic.Tutorial.SnapType.None || _currentSnap.snapType == Logic.Tutorial.SnapType.GroupMessage))
            {
                if (_messageBox != null && _messageBox.Visible)
                {
                    Logic.GameData.hero.setConversionFlag(_currentSnap.setConversionId, true);
                    _tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
                }
            }
        }

        /// <summary>
        /// Recounts from zero. Forms are taken in query order, and the loop stops at _currentForm
        /// or at the first form on a lower layer than it. With no current form, every live form is
        /// offered to _addOpenedForm.
        /// </summary>
        public void _updateOpenedForms()
        {
            _openedFormsCount = 0;
            _openedVisibleFormsCount = 0;
            List<Form> result = null;
            Form.Query(ref result, form => IsFormAlive(form));

            foreach (Form form in result)
            {
                if(_currentForm == form)
                    break;
                
                if(_currentForm != null && _currentForm.Layer > form.Layer)
                    break;

                _addOpenedForm(form);
            }
        }

        /// <summary>
        /// One-time setup of the current snap, run only once the hero is loaded with a nonzero id.
        /// Each skip check advances and returns, so the next snap is set up on a later data update.
        /// </summary>
        public override void OnUpdateData()
        {
            base.OnUpdateData();

            if (Logic.GameData.hero != null && Logic.GameData.hero.getId() != 0 && _currentDescription != null && !_isSnapInited)
            {
                // A description whose conversion flag is already on is skipped before its first
                // snap is shown, unless it was started by a Conversion action.
                if (!_isDescriptionInited && _currentDescription.startAction != Logic.Tutorial.ActionType.Conversion && Logic.GameData.hero.checkConversionFlag(_currentDescription.conversion))
                {
                    _activateNextPart(_currentDescription, null);
                    return;
                }

                if (_currentSnap.stopFlag != Logic.Tutorial.TutorialFlag.None && Logic.GameData.hero.isTutorialFinished((int)_currentSnap.stopFlag))
                {
                    _activateNextSnap(_currentForm);
                    return;
                }

                if (!string.IsNullOrEmpty(_currentSnap.skipIfFormOpened))
                {
                    Form formOpend = _findFormByTypeName(_currentSnap.skipIfFormOpened);
                    if (formOpend != null && IsFormAlive(formOpend))
                    {
                        _activateNextSnap(formOpend);
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(_currentSnap.skipIfFormClosed))
                {
                    Form formOpend = _findFormByTypeName(_currentSnap.skipIfFormClosed);
                    if (formOpend == null || !IsFormAlive(formOpend))
                    {
                        _activateNextSnap(null);
                        return;
                    }
                }

                // A FormOpen snap whose next form is already open advances at once, with that form
                // as the new current form.
                if (_currentSnap.actionType == Logic.Tutorial.ActionType.FormOpen)
                {
                    foreach(string nextFormTypeName in _currentSnap.nextFormTypeNames)
                    {
                        Form formOpend = _findFormByTypeName(nextFormTypeName);
                        if (formOpend != null && IsFormAlive(formOpend))
                        {
                            _activateNextSnap(formOpend);
                            return;
                        }
                    }
                }

                if (_currentSnap.actionType != Logic.Tutorial.ActionType.Conversion && _currentSnap.stopConversionId != 0 && Logic.GameData.hero.checkConversionFlag(_currentSnap.stopConversionId))
                {
                    _activateNextSnap(null);
                    return;
                }

                if (_currentSnap.widgetType == Logic.Tutorial.WidgetType.TutorialComplete && !Logic.GameData.hero.checkConversionFlag(42))
                {
                    NetworkClient.SendQuery("update.tf", null, false, 15d);
                    Logic.GameData.hero.setConversionFlag(42, false);
                }
                
                // When the snap was reached without a form, the form is looked up by the snap's
                // type name.
                if (_currentForm == null && !string.IsNullOrEmpty(_currentSnap.formTypeName))
                {
                    _currentForm = _findFormByTypeName(_currentSnap.formTypeName);
                }

                if (_currentForm != null && !string.IsNullOrEmpty(_currentSnap.skipIfWidgetVisible))
                {
                    Widget curWidget = _currentForm.FindDescendant<Widget>(cur => cur != null && cur.Name == _currentSnap.skipIfWidgetVisible);
                    if (curWidget != null && curWidget.Visible)
                    {
                        _activateNextSnap(null);
                        return;
                    }
                }

                // The search can itself advance the tutorial (for example when a drag is no longer
                // possible). A null snap means the group ended. If a new snap was reached instead,
                // setup continues for it, and OnLateUpdate searches again while its list stays
                // empty.
                if (_currentWidgets.Count == 0)
                {
                    _findSnapWidgets(_currentSnap, _currentForm);
                    if (_currentSnap == null) return;
                }

                if (_touchableWidgets.Count == 0)
                {
                    _findTouchableWidgets(_currentSnap, _currentForm);
                }

                // allowAll snaps leave the form non-modal, so covered forms take input directly.
                FormType = _currentSnap.allowAll ? Form.Type.Normal : Form.Type.Modal;

                if (_currentSnap.showMessageBox)
                {
                    _initMessageBox();
                }

                // Setup is complete: the map pans on first display, touch completion is reset, and
                // the forms in front are recounted on the next late update.
                _startMapAnimation = true;
                _isTouchActionCompleate = false;
                _isDescriptionInited = true;
                _isSnapInited = true;
                _isOpendFormsInited = false;

                if (Logic.GameData.hero.lvl == 1 && !Logic.GameData.hero.checkConversionFlag(50))
                    Audio.SoundManager.PlaySoundCoroutine("level_up", false, true);
            }
        }

        /// <summary>
        /// Per-frame upkeep for an initialized snap, in order: end the description if its condition
        /// fails, find the form again, recheck target and touchable widgets, recount forms once,
        /// update visibility, then arrows, message box and deferred transitions, and finally
        /// refresh the views.
        /// </summary>
        public override void OnLateUpdate()
		{
			base.OnLateUpdate();

			if (_isSnapInited)
			{
				// A failed description condition jumps to the next part (or ends the group),
				// whatever snap is current.
				if (!_currentDescription.checkTutorialCondition(Logic.GameData.hero))
				{
					_activateNextPart(_currentDescription, _currentForm);
					return;
				}

				if (_currentForm == null || IsFormDestroyed(_currentForm))
				{
					_currentForm = _findFormByTypeName(_currentSnap.formTypeName);
				}

				if (_currentSnap.widgets.Count > 0 || _currentWidgets.Count > 0)
				{
					// VisibleButton snaps start as not alive, so their button is released and
					// searched again every frame; it stays highlighted only while it is fully on
					// screen.
					bool isWidgetAlive = _currentWidgets.Count > 0 && _currentSnap.widgetType != Logic.Tutorial.WidgetType.VisibleButton;
					if (isWidgetAlive)
					{
						// Only the first entry is examined: every branch breaks after it. A
						// destroyed or unconstructed widget, an emptied drag slot, or a shop slot
						// whose item no longer matches any listed name triggers a new search.
						foreach (var widget in _currentWidgets)
						{
							if (widget.widget.GetAge() != Age.Constructed)
							{
								isWidgetAlive = false;
								break;
							}
							else if (_currentSnap.widgetType == Logic.Tutorial.WidgetType.BeginDragItem)
							{
								ItemSlotWidget slot = widget.widget as ItemSlotWidget;
								if (slot == null || slot.Item == null)
								{
									isWidgetAlive = false;
								}
								break;
							}
							else if (_currentSnap.widgetType == Logic.Tutorial.WidgetType.ShopSlot)
							{
								ShopSlotWidget slot = widget.widget as ShopSlotWidget;
								if (slot == null || slot.Proto == null || (!_currentSnap.widgets.Exists(w => w.name == slot.Proto.shortName) && !_currentSnap.widgets.Exists(w => w.name == slot.Proto.type.ToString())))
									isWidgetAlive = false;
								break;
							}
							else
							{
								break;
							}
						}
					}

					// A new search also raises the map-pan request, so the map follows a target
					// that moved or was rebuilt.
					if (!isWidgetAlive)
					{
						_releaseCurrentWidgets();
						_findSnapWidgets(_currentSnap, _currentForm);
						if (_currentSnap == null) return;
						_startMapAnimation = true;
					}
				}

				// A destroyed touchable widget, or an empty list when the snap names touchables,
				// causes all of them to be released and searched again.
				if (_currentSnap.touchableWidgets.Count > 0 || _touchableWidgets.Count > 0)
				{
					bool isTouchableAlive = _touchableWidgets.Count > 0;
					foreach (var widget in _touchableWidgets)
					{
						if (widget.GetAge() != Age.Constructed)
						{
							isTouchableAlive = false;
							break;
						}
					}

					if (!isTouchableAlive)
					{
						if (_touchableWidgets.Count > 0)
						{
							_releaseTouchableWidgets();
						}
						_findTouchableWidgets(_currentSnap, _currentForm);
					}
				}

				if (!_isOpendFormsInited)
				{
					_updateOpenedForms();
					_isOpendFormsInited = true;
				}

				// _updateVisibility returns false after ending the group, which skips the arrow,
				// message-box and transition steps that would use the cleared snap.
				if (_updateVisibility())
				{
					_updateSelect();
					_updateMessageBox();

					// The deferred advance is reported as FormClose, which matches how
					// _tryContinue requested it, so the snap's action type check passes.
					if (_canActivateNextSnap)
					{
						_canActivateNextSnap = false;
						_tryActivateNextSnap(Logic.Tutorial.ActionType.FormClose, null);
					}

					if (_canActivateNewGroup)
					{
						_canActivateNewGroup = false;
						_activateNewGroup();
					}
				}

				// Views refresh every frame, even when visibility ended the group and only the
				// fills remain.
				foreach (var select in _selectWidgets)
				{
					if (select != null) select.UpdateView(false);
				}

				if (_messageBox != null) _messageBox.UpdateView(false);
				_fill.UpdateView(false);
				_fillOuterRect.UpdateView(false);
			}
		}

        /// <summary>
        /// Averages the centres of visible, non-empty target rects and eases the map to that point.
        /// With a message box, the point is pushed an eighth of the map's size toward the centre of
        /// the current map rect on each axis. Example: map width 1024, point x 100 left of centre
        /// gives x 228. Returns false when the current form is not the map or no rect counts.
        /// </summary>
        private bool _initMapAnimation()
        {
            if (_currentForm != null && _currentForm is Map.MapForm)
            {
                Map.MapForm mapForm = _currentForm as Map.MapForm;
                Geom2d.Vector pos = Geom2d.Vector.Empty;
                int count = 0;
                for (int i = 0; i < _currentWidgets.Count; ++i)
                {
                    if (_currentWidgets[i].widget.worldVisible)
                    {
                        Geom2d.Rect widgetRect = _getCurrentWidgetRect(i);
                        if (widgetRect.Width > float.Epsilon && widgetRect.Height > float.Epsilon)
                        {
                            pos += widgetRect.Center;
                            count++;
                        }
                    }
                }
                if (count > 0)
                {
                    pos /= count;
                    pos = mapForm.ScreenToLocal(pos);
                    Geom2d.Vector v = GuiScreenInfo.VirtualSize();
                    Geom2d.Vector loc = mapForm.GetCurrentMapRect().Center;
                    if (_currentSnap.showMessageBox)
                    {
                        if (pos.x < loc.x)
                        {
                            pos.x += mapForm.Width / 8.0f;
                        }
                        else
                        {
                            pos.x -= mapForm.Width / 8.0f;
                        }

                        if (pos.y < loc.y)
                        {
                            pos.y += mapForm.Height / 8.0f;
                        }
                        else
                        {
                            pos.y -= mapForm.Height / 8.0f;
                        }
                    }
                    // Scale is derived from the virtual screen height; a height of 640 gives about
                    // 752.9.
                    float scale = v.y / 0.85f;
                    mapForm.EaseLookAt(pos, scale, MAP_ANIM_TIME);
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Recomputes _hideFormWidgets only while the touch action is pending, and for
		/// ShowAfterWrongTouch snaps only after a wrong touch. It then syncs the message box,
		/// magnifier, fill and map pan. Returns false only when it ended the group.
		/// </summary>
		private bool _updateVisibility()
		{
			if (!_isTouchActionCompleate)
			{
				if (_wrongTouch || _currentSnap.visibilityType != Logic.Tutorial.VisibilityType.ShowAfterWrongTouch)
				{
					bool isWidgetAlive = false;
					switch (_currentSnap.snapType)
					{
						// Arrow snaps count as ready only once the current form's canvas alpha
						// exceeds 0.99 and at least one target is visible. Every other snap type
						// counts as ready.
						case Logic.Tutorial.SnapType.Arrow:
						case Logic.Tutorial.SnapType.Arrows:
							if (_currentForm != null)
							{
								UnityEngine.Color clr = _currentForm.CanvasColor();
								if (clr.a > 0.99f)
								{
									foreach (var widget in _currentWidgets)
									{
										if (widget.widget.worldVisible)
										{
											isWidgetAlive = true;
											break;
										}
									}
								}
							}
							break;
						default:
							isWidgetAlive = true;
							break;
					}

					// finishIfHided ends the group when the targets disappear after being shown;
					// !_hideFormWidgets means they were shown on an earlier frame.
					if (_currentSnap.finishIfHided && !_hideFormWidgets && !isWidgetAlive)
					{
						_activateNewGroup();
						return false;
					}
					else
					{
						// ShowAfterTouchableWidgetsHide snaps stay hidden while any touchable
						// widget is still visible.
						if (isWidgetAlive && _currentSnap.visibilityType == Logic.Tutorial.VisibilityType.ShowAfterTouchableWidgetsHide)
						{
							foreach (var touchableWidget in _touchableWidgets)
							{
								if (touchableWidget.worldVisible)
								{
									isWidgetAlive = false;
									break;
								}
							}
						}
						// finishIfEmpty ends the group as soon as any touchable item slot has no
						// item.
						if (isWidgetAlive && _currentSnap.finishIfEmpty)
						{
							foreach (var touchableWidget in _touchableWidgets)
							{
								ItemSlotWidget itemSlot = touchableWidget as ItemSlotWidget;
								if (itemSlot != null && itemSlot.Item == null)
								{
									_activateNewGroup();
									return false;
								}
							}
						}
						// && binds tighter than ||, so this hides when not ready, or when an
						// allowAll snap has visible forms open in front.
						_hideFormWidgets = !isWidgetAlive || _currentSnap.allowAll && _openedVisibleFormsCount != 0;
					}
				}
			}

			// The box shows when the highlight shows, or always for showMessageBoxAlways snaps,
			// but only for snaps that have a box.
			if (_messageBox != null)
				_messageBox.Visible = (!_hideFormWidgets || _currentSnap.showMessageBoxAlways) && _currentSnap.showMessageBox;

			if (_messageBox != null && _messageBox.Visible)
			{
				if (_magnifierController == null)
				{
					_magnifierController = this.SpawnChild<Magnifier>();
				}
			}
			else if (_magnifierController != null)
			{
				_magnifierController.Destroy();
				_magnifierController = null;
			}

			// While hidden, the plain fill is turned on for dimming snaps unless it waits until
			// later; it is not turned off in this branch. Once the highlight shows, it is turned
			// off and _updateSelect decides about the holed fill.
			if (_hideFormWidgets)
			{
				if (_currentSnap.showFill && !_currentSnap.allowAll)
				{
					if (!_currentSnap.hideFillAtStart)
						_fill.Visible = true;
				}
			}
			else
			{
				_fill.Visible = false;
			}

			// The pan waits until the highlight is first shown, then the request is dropped
			// whether or not a pan happened.
			if(_startMapAnimation && !_hideFormWidgets)
			{
				_initMapAnimation();
				_startMapAnimation = false;
			}

			return true;
		}

        
        /// <summary>
        /// The box's callback does the same as a tap in _HandleTap: it sets the snap's conversion
        /// flag and reports a Touch action.
        /// </summary>
        private void _initMessageBox()
        {
            _messageBox = TutorialMessageBoxWidget.Spawn(_currentSnap, _onContextParam, Logic.GameData.hero.classID, delegate
            {
                Logic.GameData.hero.setConversionFlag(_currentSnap.setConversionId, true);
                _tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
            }
            );
            _messageBox.AttachTo(this);
        }

        /// <summary>
        /// Fills text placeholders from tutorial logic, using the hero, the description's
        /// conversion and the snap's name.
        /// </summary>
        private void _onContextParam(string theName, ref string theValue, ref bool theResult)
        {
            Logic.Tutorial.OnContextParam(Logic.GameData.hero, _currentDescription.conversion, _currentSnap.name, theName, ref theValue, ref theResult);
        }

        /// <summary>
        /// With arrowClamp, flips the arrow away from screen edges. Horizontal: a Left arrow flips
        /// to Right when the rect's left edge is under 230; otherwise when its right edge is under
        /// 100 plus half its width. Example: virtual width 1280, rect x 1100..1200 with a Right
        /// arrow: 1200 &gt; 1050, so it becomes Left. The vertical check runs next and, when it
        /// fires, replaces the result, picking a diagonal if the rect is also near a side.
        /// </summary>
        private Logic.Tutorial.ArrowDirection _getClampedSnapType(Logic.Tutorial.ArrowDirection arrowDirection, Geom2d.Rect rect)
        {
            if (_currentSnap.arrowClamp)
            {
                int Cur = 100;
                int Max = 230;
                Geom2d.Vector vs = GuiScreenInfo.VirtualSize();
                if ((arrowDirection == Logic.Tutorial.ArrowDirection.ArrowLeft ? rect.pt00.x < Max : rect.pt11.x < Cur + rect.Size.width / 2.0f))
                {
                    arrowDirection = Logic.Tutorial.ArrowDirection.ArrowRight;
                }
                else if ((arrowDirection == Logic.Tutorial.ArrowDirection.ArrowRight ? rect.pt11.x > vs.x - Max : rect.pt00.x > vs.x - Cur - rect.Size.width / 2.0f))
                {
                    arrowDirection = Logic.Tutorial.ArrowDirection.ArrowLeft;
                }
                if ((arrowDirection == Logic.Tutorial.ArrowDirection.ArrowTop ? rect.pt00.y < Max : rect.pt11.y < Cur + rect.Size.height / 2.0f))
                {
                    if (rect.pt11.x < Cur + rect.Size.width / 2.0f)
                    {
                        arrowDirection = Logic.Tutorial.ArrowDirection.ArrowRightBottom;
                    }
                    else if (rect.pt00.x > vs.x - Cur - rect.Size.width / 2.0f)
                    {
                        arrowDirection = Logic.Tutorial.ArrowDirection.ArrowLeftBottom;
                    }
                    else
                    {
                        arrowDirection = Logic.Tutorial.ArrowDirection.ArrowBottom;
                    }
                }
                else if ((arrowDirection == Logic.Tutorial.ArrowDirection.ArrowBottom ? rect.pt11.y > vs.y - Max : rect.pt00.y > vs.y - Cur - rect.Size.height / 2.0f))
                {
                    if (rect.pt11.x < Cur + rect.Size.width / 2.0f)
                    {
                        arrowDirection = Logic.Tutorial.ArrowDirection.ArrowRightTop;
                    }
                    else if (rect.pt00.x > vs.x - Cur - rect.Size.width / 2.0f)
                    {
                        arrowDirection = Logic.Tutorial.ArrowDirection.ArrowLeftTop;
                    }
                    else
                    {
                        arrowDirection = Logic.Tutorial.ArrowDirection.ArrowTop;
                    }
                }
            }
            return arrowDirection;
        }

        /// <summary>
        /// Keeps the highlight rect inside the GUI area, but only for arrowClamp snaps, matching
        /// the arrow flipping above.
        /// </summary>
        private Geom2d.Rect _getClampedRect(Geom2d.Rect rect)
        {
            if(_currentSnap.arrowClamp)
            {
                return rect.Clamp(GuiSystem.Rect);
            }
            return rect;
        }

        /// <summary>
        /// Places arrows and the holed fill for Arrow and Arrows snaps; other snap types are left
        /// alone. An arrow is spawned again when its direction, button flag or size no longer
        /// matches, so edge flipping can replace it between frames.
        /// </summary>
        private void _updateSelect()
        {
            switch (_currentSnap.snapType)
            {
                // Arrow: one arrow around the union of all visible targets. When it becomes hidden
                // while the holed fill was up, the plain fill returns unless hideFillAfter is set.
                case Logic.Tutorial.SnapType.Arrow:
                    if (_currentWidgets.Count > 0)
                    {
                        Geom2d.Rect rect = _getCurrentWidgetsRect();
                        Logic.Tutorial.ArrowDirection arrowDirection = _getClampedSnapType(_currentSnap.arrowDirection, rect);
                        rect = _getClampedRect(rect);
                        if (_selectWidgets.Count < 1 || !_selectWidgets[0].CheckType(arrowDirection, _currentSnap.buttonType != Logic.Tutorial.TutorialButtonType.None, _currentSnap.smallArrow))
                        {
                            if (_selectWidgets.Count > 0)
                            {
                                _selectWidgets[0].Destroy();
                            }
                            else
                            {
                                _selectWidgets.Add(null);
                            }
                            _selectWidgets[0] = _spawnTutorialSelectWidget(arrowDirection, _currentSnap.buttonType, _currentSnap.smallArrow);
                        }
                        _selectWidgets[0].Init(_currentSnap.buttonType, rect, _hideFormWidgets, _currentSnap.showSelect);
                        if (_fillOuterRect.Visible && !_selectWidgets[0].Visible)
                        {
                            _fill.Visible = !_currentSnap.hideFillAfter;
                        }
                        _fillOuterRect.Visible = _selectWidgets[0].Visible && _currentSnap.showFill && !_currentSnap.allowAll;
                        if (_fillOuterRect.Visible)
                        {
                            Geom2d.Rect srect = _selectWidgets[0].Rect;
                            // The hole is the arrow widget's rect, inflated by 8 on each side.
                            _fillOuterRect.SetHolesList(new Geom2d.Rect[] { srect.Inflate(8, 8) });
                            _fill.Visible = false;
                        }
                    }
                    else
                    {
                        _releaseSelectWidgets();
                        if (_fillOuterRect.Visible)
                        {
                            _fill.Visible = !_currentSnap.hideFillAfter;
                        }
                        _fillOuterRect.Visible = false;
                    }
                    break;

                // Arrows: one arrow per target with that target's own direction. An arrow is
                // hidden when the highlight is hidden or its target is invisible or refuses
                // touches, and only shown arrows cut holes into the fill.
                case Logic.Tutorial.SnapType.Arrows:
                    List<Geom2d.Rect> boundRects = new List<Geom2d.Rect>();
                    if (_currentWidgets.Count > 0)
                    {
                        for (int i = 0; i < _currentWidgets.Count; ++i)
                        {
                            Geom2d.Rect rect = _getCurrentWidgetRect(i);
                            Logic.Tutorial.ArrowDirection arrowDirection = _getClampedSnapType(_currentWidgets[i].info.arrowDirection, rect);
                            if (_selectWidgets.Count < i + 1 || !_selectWidgets[i].CheckType(arrowDirection, _currentSnap.buttonType != Logic.Tutorial.TutorialButtonType.None, _currentSnap.smallArrow))
                            {
                                if (_selectWidgets.Count > i)
                                {
                                    _selectWidgets[i].Destroy();
                                }
                                else
                                {
                                    _selectWidgets.Add(null);
                                }
                                _selectWidgets[i] = _spawnTutorialSelectWidget(arrowDirection, _currentSnap.buttonType, _currentSnap.smallArrow);
                            }
                            bool isHide = _hideFormWidgets || !_currentWidgets[i].widget.worldVisible || !_currentWidgets[i].widget.WantTouches;
                            _selectWidgets[i].Init(_currentSnap.buttonType, rect, isHide, _currentSnap.showSelect);
                            if (!isHide)
                            {
                                Geom2d.Rect srect = _selectWidgets[i].Rect;
                                boundRects.Add(srect.Inflate(8, 8));
                            }
                        }
                        if (_fillOuterRect.Visible && boundRects.Count == 0)
                        {
                            _fill.Visible = !_currentSnap.hideFillAfter;
                        }
                        _fillOuterRect.Visible = boundRects.Count > 0 && _currentSnap.showFill && !_currentSnap.allowAll;
                        if (_fillOuterRect.Visible)
                        {
                            _fillOuterRect.SetHolesList(boundRects.ToArray());
                            _fill.Visible = false;
                        }
                    }
                    else
                    {
                        _releaseSelectWidgets();
                        if (_fillOuterRect.Visible)
                        {
                            _fill.Visible = !_currentSnap.hideFillAfter;
                        }
                        _fillOuterRect.Visible = false;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// With an arrow present, the box goes to the side with more room unless the snap fixes an
        /// anchor, centred in that gap. Example: arrow left edge at 600, form at 0, box width 300:
        /// X = (600 - 300) / 2 = 150, so the box spans 150..450, clamped at 0. Without an arrow, a
        /// nonzero snap x or y is used, and 0 means centred.
        /// </summary>
        private void _updateMessageBox()
        {
            if (_currentSnap.showMessageBox)
            {
                WidgetHorzAnchor haPanel = WidgetHorzAnchor.None;
                WidgetVertAnchor vaPanel = WidgetVertAnchor.None;
                if (_selectWidgets.Count > 0 && _selectWidgets[0] != null)
                {
                    TutorialSelectWidget selectWidget = _selectWidgets[0];
                    haPanel = _currentSnap.horzAnchor;
                    vaPanel = _currentSnap.vertAnchor;
                    if (_currentSnap.horzAnchor == WidgetHorzAnchor.None)
                    {
                        float leftDist = selectWidget.ScreenRect.X - ScreenRect.X;
                        float rightDist = Width - selectWidget.ScreenRect.pt11.x;
                        haPanel = leftDist > rightDist ? WidgetHorzAnchor.Left : WidgetHorzAnchor.Right;
                    }
                    if (_currentSnap.vertAnchor == WidgetVertAnchor.None)
                    {
                        float topDist = selectWidget.ScreenRect.Y - ScreenRect.Y;
                        float bottomDist = Height - selectWidget.ScreenRect.pt11.y;
                        vaPanel = topDist > bottomDist ? WidgetVertAnchor.Top : WidgetVertAnchor.Bottom;
                    }
                    if (haPanel == WidgetHorzAnchor.Left)
                    {
                        _messageBox.X = Math.Max(0.0f, (selectWidget.ScreenRect.X - ScreenRect.X - _messageBox.Width) / 2.0f);
                        _messageBox.HorzAnchor = WidgetHorzAnchor.None;
                    }
                    else if (haPanel == WidgetHorzAnchor.Right)
                    {
                        // Right side: centred between the arrow's right edge and the form's right
                        // edge, but never past the form's width.
                        _messageBox.X = Math.Min(Width - _messageBox.Width, (Width + selectWidget.ScreenRect.pt11.x - ScreenRect.X - _messageBox.Width) / 2.0f);
                        _messageBox.HorzAnchor = WidgetHorzAnchor.None;
                    }
                    if (vaPanel == WidgetVertAnchor.Top)
                    {
                        _messageBox.Y = Math.Max(0.0f, (selectWidget.ScreenRect.Y - ScreenRect.Y - _messageBox.Height) / 2.0f);
                        _messageBox.VertAnchor = WidgetVertAnchor.None;
                    }
                    else if (vaPanel == WidgetVertAnchor.Bottom)
                    {
                        _messageBox.Y = Math.Min(Height - _messageBox.Height, (Height + selectWidget.ScreenRect.pt11.y - ScreenRect.Y - _messageBox.Height) / 2.0f);
                        _messageBox.VertAnchor = WidgetVertAnchor.None;
                    }
                }

                if (haPanel == WidgetHorzAnchor.None)
                {
                    if (_currentSnap.x != 0)
                    {
                        _messageBox.X = _currentSnap.x;
                        _messageBox.HorzAnchor = WidgetHorzAnchor.None;
                    }
                    else
                    {
                        _messageBox.HorzAnchor = WidgetHorzAnchor.Center;
                    }
                }
                if (vaPanel == WidgetVertAnchor.None)
                {
                    if (_currentSnap.y != 0)
                    {
                        _messageBox.Y = _currentSnap.y;
                        _messageBox.VertAnchor = WidgetVertAnchor.None;
                    }
                    else
                    {
                        _messageBox.VertAnchor = WidgetVertAnchor.Center;
                    }
                }
            }
        }

        /// <summary>
        /// Resets all per-snap state and moves to a new snap, or to a description's first snap when
        /// snap is null. The release calls read the old _currentSnap to know which events to
        /// unsubscribe, so they must run before _currentSnap is replaced. Passing nulls leaves no
        /// snap at all.
        /// </summary>
        private void _setCurrentDescription(Logic.Tutorial.TutorialDescription description, Logic.Tutorial.SnapData snap, Form currentForm)
        {
            // The starting fill comes from the new snap, or from the description when starting
            // one: shown only for dimming, non-allowAll steps marked ShowAtStart that do not delay
            // the fill.
            _fill.Visible = snap != null ? snap.showFill && !snap.allowAll && !snap.hideFillAtStart && snap.visibilityType == Logic.Tutorial.VisibilityType.ShowAtStart :
                description != null && !description.allowAll && description.showFill && !description.hideFillAtStart && description.visibilityType == Logic.Tutorial.VisibilityType.ShowAtStart;
            _fillOuterRect.Visible = false;
            FormType = Form.Type.Modal;
            _canActivateNextSnap = false;
            _canActivateNewGroup = false;
            _isWaitingConversion = false;
            _isTouchActionCompleate = false;
            _hideFormWidgets = true;
            _wrongTouch = false;
            if (_messageBox != null)
            {
                _messageBox.Destroy();
                _messageBox = null;
            }
            _releaseSelectWidgets();
            _releaseCurrentWidgets();
            _releaseTouchableWidgets();
            _currentForm = currentForm;
            _currentDescription = description;
            _startMapAnimation = false;

            if (_magnifierController != null)
			{
				_magnifierController.Destroy();
				_magnifierController = null;
			}

            if (snap == null)
            {
                _currentSnap = description;
                _isDescriptionInited = false;
            }
            else
            {
                _currentSnap = snap;
            }
            _isSnapInited = false;
        }

        /// <summary>
        /// A modal snap lets only its next form through; allowAll snaps and the no-snap state allow
        /// any form.
        /// </summary>
        private bool _canActivateForm(Form activeForm)
        {
            if (_currentSnap == null || _currentSnap.allowAll)
            {
                return true;
            }
            return _currentSnap.isNextForm(activeForm);
        }

        /// <summary>
        /// Central advance gate. A Touch first marks the action done, hides the highlight, cancels
        /// a pending group end, and resumes a paused start-ability battle. Conversion advances for
        /// Conversion snaps or a waiting FormOpen snap, and BattleFinished advances
        /// unconditionally. Any other action must match the snap's type and pass its stop
        /// conversion; a FormOpen that fails the conversion waits for it instead.
        /// </summary>
        private void _tryActivateNextSnap(Logic.Tutorial.ActionType actionType, Form currentForm)
        {
            if (actionType == Logic.Tutorial.ActionType.Touch)
            {
                _isTouchActionCompleate = true;
                _canActivateNewGroup = false;
                _hideFormWidgets = true;
                if (_currentSnap.widgetType == Logic.Tutorial.WidgetType.BattleStartAbility)
                {
                    BattleArenaForm battleArenaForm = _currentForm as BattleArenaForm;
                    if (battleArenaForm != null)
                    {
                        battleArenaForm.battleController.OnStartCommandFinish -= _onStartCommandFinish;
                        battleArenaForm.UnPauseBattle();
                    }
                }
            }
            if (actionType == Logic.Tutorial.ActionType.Conversion)
            {
                if (_currentSnap.actionType == actionType || _isWaitingConversion)
                {
                    _activateNextSnap(currentForm);
                }
            }
            else if(actionType == Logic.Tutorial.ActionType.BattleFinished)
            {
                _activateNextSnap(currentForm);
            }
            else if (_currentSnap.actionType == actionType)
            {
                if(_checkConversion(_currentSnap.stopConversionId))
                {
                    _activateNextSnap(currentForm);
                }
                else if(_currentSnap.actionType == Logic.Tutorial.ActionType.FormOpen)
                {
                    _isWaitingConversion = true;
                }
            }
        }

        /// <summary>
        /// Marks the snap's finish flag, then moves to nextSnap in the same description. A next
        /// snap whose stop flag is already finished is skipped through recursion. At the end of the
        /// chain the description's next part is tried.
        /// </summary>
        private void _activateNextSnap(Form currentForm)
        {
            if (_currentSnap.setFlag != Logic.Tutorial.TutorialFlag.None)
            {
                Logic.GameData.hero.finishTutorial((int)_currentSnap.setFlag);
            }
            if (_currentSnap.nextSnap != null)
            {
                _setCurrentDescription(_currentDescription, _currentSnap.nextSnap, currentForm);
                if (_currentSnap.stopFlag != Logic.Tutorial.TutorialFlag.None && Logic.GameData.hero.isTutorialFinished((int)_currentSnap.stopFlag))
                {
                    _activateNextSnap(currentForm);
                }
                else
                {
                    InvalidateData();
                }
            }
            else
            {
                _activateNextPart(_currentDescription, currentForm);
            }
        }

        /// <summary>
        /// Walks the nextPart chain recursively. A part is skipped when its conversion flag is
        /// already on, its needConversion (negative means none) is not met, its stop flag is
        /// finished, or its condition fails. The group ends when the chain runs out.
        /// </summary>
        private void _activateNextPart(Logic.Tutorial.TutorialDescription description, Form currentForm)
        {
            if (description.nextPart != null)
            {
                if (!Logic.GameData.hero.checkConversionFlag(description.nextPart.conversion)
                    && (description.nextPart.needConversion < 0 || Logic.GameData.hero.checkConversionFlag(description.nextPart.needConversion))
                    && (description.nextPart.stopFlag == Logic.Tutorial.TutorialFlag.None || !Logic.GameData.hero.isTutorialFinished((int)description.nextPart.stopFlag))
                    && description.nextPart.checkTutorialCondition(Logic.GameData.hero))
                {
                    _setCurrentDescription(description.nextPart, null, currentForm);
                    InvalidateData();
                }
                else
                {
                    _activateNextPart(description.nextPart, currentForm);
                }
            }
            else
            {
                _activateNewGroup();
            }
        }

        /// <summary>
        /// Clears the snap, releasing every subscription, destroys the form, raises
        /// tutorialFinished only the first time, and then looks for another tutorial among the open
        /// forms.
        /// </summary>
        private void _activateNewGroup()
        {
            _setCurrentDescription(null, null, null);
            Destroy();
            if (!isMainTutorialFinished)
            {
                isMainTutorialFinished = true;
                if (_tutorialFinished != null) _tutorialFinished(this);
            }
            tryStartForOpendForms();
        }

        /// <summary>
        /// With no tutorial running, a task quest change may start one; otherwise the running
        /// description's quest check decides whether it ends.
        /// </summary>
        public static void UpdateTaskQuestState()
        {
            if (_instance == null)
            {
                tryStartForOpendForms();
            }
            else
            {
                _instance._updateTaskQuestState();
            }
        }

        public void _updateTaskQuestState()
        {
            if (!_currentDescription.checkQuest())
            {
                _activateNewGroup();
            }
        }

        /// <summary>
        /// Exact runtime type comparison: a subclass of a listed form does not match.
        /// </summary>
        private static bool _isIgnoredForm(Form form)
        {
            return Array.Exists(_ignoredFormes, (System.Type ignoredForm) => form.GetType() == ignoredForm);
        }

        private static bool _isIgnoredVisibleForm(Form form)
        {
            return Array.Exists(_ignoredVisibleFormes, (System.Type ignoredForm) => form.GetType() == ignoredForm);
        }

        /// <summary>
        /// Each live form is offered as a FormOpen start; the first form that starts a tutorial
        /// stops the scan.
        /// </summary>
        public static void tryStartForOpendForms()
        {
            List<Form> result = null;
            Form.Query(ref result, form => IsFormAlive(form));
            foreach (Form form in result)
            {
                if (_tryStart(Logic.Tutorial.ActionType.FormOpen, form))
                    break;
            }
        }

        /// <summary>
        /// Unites the screen rects of visible targets, skipping zero-sized ones. Returns Rect.Empty
        /// when none qualify.
        /// </summary>
        private Geom2d.Rect _getCurrentWidgetsRect()
        {
            Geom2d.Rect result = Geom2d.Rect.Empty;
            for (int i = 0; i < _currentWidgets.Count; ++i)
            {
                if (_currentWidgets[i].widget.worldVisible)
                {
                    Geom2d.Rect rect = _getCurrentWidgetRect(i);
                    if (rect.Width > float.Epsilon && rect.Height > float.Epsilon)
                    {
                        if (result == Geom2d.Rect.Empty)
                        {
                            result = rect;
                        }
                        else
                        {
                            result.Union(rect);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Starts from the widget's local rect deflated by the info's offset and moves it to screen
        /// space. For battle ability targets, that offset is the ability slot's rect.
        /// </summary>
        private Geom2d.Rect _getCurrentWidgetRect(int i)
        {
            Geom2d.Rect rect = _currentWidgets[i].widget.LocalRect;
            rect.Deflate(_currentWidgets[i].info.offset);
            rect = _currentWidgets[i].widget.ScreenTransform().ApplyTo(rect);
            
            // Clamp the rectangle by clipper, if it is displayed on the screen, otherwise it will be cut by clipper
            if (rect.IsIntersect(GuiScreenInfo.VirtualRect()))
            {
                Widget clipper = _currentWidgets[i].widget.Parent;
                if (clipper != null)
                    rect = rect.Intersect(clipper.ScreenVisibleRect());
            }

            return rect;
        }

        /// <summary>
        /// Null entries are skipped, then the list is emptied so the next update spawns fresh
        /// arrows.
        /// </summary>
        private void _releaseSelectWidgets()
        {
            foreach (var widget in _selectWidgets)
            {
                if (widget != null)
                {
                    widget.Destroy();
                }
            }
            _selectWidgets.Clear();
        }

        /// <summary>
        /// Undoes, by the current snap's widget type, what _findSnapWidget subscribed, and resumes
        /// battles that a start-ability or pause snap paused. It reads _currentSnap, so it has to
        /// run before the snap changes. The target and ability-slot lists are emptied in every
        /// case.
        /// </summary>
        private void _releaseCurrentWidgets()
        {
            if (_currentSnap != null)
            {
                switch (_currentSnap.widgetType)
                {
                    case Logic.Tutorial.WidgetType.Button:
                    case Logic.Tutorial.WidgetType.Buttons:
                    case Logic.Tutorial.WidgetType.ButtonsWaitAction:
                    case Logic.Tutorial.WidgetType.Fight:
                    case Logic.Tutorial.WidgetType.QuestFight:
                    case Logic.Tutorial.WidgetType.VisibleButton:
                        foreach (var widget in _currentWidgets)
                        {
                            ButtonWidget button = widget.widget as ButtonWidget;
                            if (button != null)
                            {
                                button.pressed -= _onButtonPressed;
                            }
                        }
                        break;
                    case Logic.Tutorial.WidgetType.BattleFinish:
                        BattleArenaForm battleArenaForm = _currentForm as BattleArenaForm;
                        if (battleArenaForm != null)
                        {
                            battleArenaForm.battleFinished -= _onBattleFinished;
                        }
                        break;
                    case Logic.Tutorial.WidgetType.BattleAbility:
                        foreach (var widget in _currentWidgets)
                        {
                            TouchAreaWidget button = widget.widget as TouchAreaWidget;
                            if (button != null)
                            {
                                button.tapped -= _onTapped;
                            }
                        }
                        foreach (var battleAbilitySlot in _battleAbilitySlots)
                        {
                            if (battleAbilitySlot != null)
                            {
                                battleAbilitySlot.onChangeState -= _onBattleAbilitySlotChangeState;
                            }
                        }
                        BattleArenaForm battleArenaForm2 = _currentForm as BattleArenaForm;
                        if (battleArenaForm2 != null)
                        {
                            battleArenaForm2.battleFinished -= _onBattleAbilityFinished;
                        }
                        break;
                    case Logic.Tutorial.WidgetType.BattleStartAbility:
                        foreach (var widget in _currentWidgets)
                        {
                            TouchAreaWidget button = widget.widget as TouchAreaWidget;
                            if (button != null)
                            {
                                button.tapped -= _onTapped;
                            }
                        }
                        foreach (var battleAbilitySlot in _battleAbilitySlots)
                        {
                            if (battleAbilitySlot != null)
                            {
                                battleAbilitySlot.onChangeState -= _onBattleAbilitySlotChangeState;
                            }
                        }
                        BattleArenaForm battleArenaForm3 = _currentForm as BattleArenaForm;
                        if (battleArenaForm3 != null)
                        {
                            battleArenaForm3.battleController.OnStartCommandFinish -= _onStartCommandFinish;
                            battleArenaForm3.UnPauseBattle();
                            battleArenaForm3.battleFinished -= _onBattleAbilityFinished;
                        }
                        break;
                    case Logic.Tutorial.WidgetType.ShopSlot:
                    case Logic.Tutorial.WidgetType.UseShopSlot:
                        foreach (var widget in _currentWidgets)
                        {
                            ShopSlotWidget slot = widget.widget as ShopSlotWidget;
                            if (slot != null && slot.buyButton != null)
                            {
                                slot.buyButton.pressed -= _onButtonPressed;
                            }
                        }
                        break;
                    case Logic.Tutorial.WidgetType.Present:
                    case Logic.Tutorial.WidgetType.Pandora:
                    case Logic.Tutorial.WidgetType.Ticket:
                    case Logic.Tutorial.WidgetType.LevelUp:
                    case Logic.Tutorial.WidgetType.Letter:
                    case Logic.Tutorial.WidgetType.Quest:
                    case Logic.Tutorial.WidgetType.TaskQuest:
                    case Logic.Tutorial.WidgetType.Ability:
                    case Logic.Tutorial.WidgetType.TouchAreas:
                        foreach (var widget in _currentWidgets)
                        {
                            TouchAreaWidget button = widget.widget as TouchAreaWidget;
                            if (button != null)
                            {
                                button.tapped -= _onTapped;
                            }
                        }
                        break;
                    case Logic.Tutorial.WidgetType.BeginDragItem:
                        foreach (var widget in _currentWidgets)
                        {
                            ItemSlotWidget slot = widget.widget as ItemSlotWidget;
                            if (slot != null)
                            {
                                slot.beginDrag -= _onBeginDrag;
                            }
                        }
                        break;
                    case Logic.Tutorial.WidgetType.EndDragItem:
                    case Logic.Tutorial.WidgetType.EndDragEmptySlot:
                        foreach (var widget in _currentWidgets)
                        {
                            ItemSlotWidget slot = widget.widget as ItemSlotWidget;
                            if (slot != null)
                            {
                                slot.endDrag -= _onEndDrag;
                            }
                        }
                        foreach (var widget in _touchableWidgets)
                        {
                            ItemSlotWidget slot = widget as ItemSlotWidget;
                            if (slot != null)
                            {
                                slot.endDrag -= _onEndDrag;
                            }
                        }
                        break;
                    case Logic.Tutorial.WidgetType.TrainingProgram:
                        foreach (var widget in _currentWidgets)
                        {
                            TrainingProgramWidget trainingWidget = widget.widget as TrainingProgramWidget;
                            if (trainingWidget != null)
                            {
                                trainingWidget.animComplete -= _onAnimComplete;
                            }
                        }
                        break;
                    case Logic.Tutorial.WidgetType.BattlePause:
                        BattleArenaForm battleArenaFormPause = _currentForm as BattleArenaForm;
                        if (battleArenaFormPause != null)
                        {
                            battleArenaFormPause.UnPauseBattle();
                        }
                        break;

                    default:
                        break;
                }
            }
            _currentWidgets.Clear();
            _battleAbilitySlots.Clear();
        }

        /// <summary>
        /// Slots that are also targets are left subscribed here; their endDrag handler belongs to
        /// the target list and is removed by _releaseCurrentWidgets.
        /// </summary>
        private void _releaseTouchableWidgets()
        {
            foreach (var widget in _touchableWidgets)
            {
                ItemSlotWidget slot = widget as ItemSlotWidget;
                if (slot != null && !_currentWidgets.Exists(w => w.widget == slot))
                {
                    slot.endDrag -= _onEndDrag;
                }
            }
            _touchableWidgets.Clear();
        }

        /// <summary>
        /// Returns the first live form whose class name, without namespace, equals name.
        /// </summary>
        private static Form _findFormByTypeName(string name)
        {
            return Form.Query(form => IsFormAlive(form) && form.GetType().Name == name);
        }

        /// <summary>
        /// The type parameter named FormType hides the FormType property inside this method; 'is'
        /// also matches subclasses.
        /// </summary>
        private static Form _findFormByType<FormType>()
        {
            return Form.Query(form => IsFormAlive(form) && form is FormType);
        }

        /// <summary>
        /// Stops when a lookup advanced the tutorial, so widget infos of the old snap are not
        /// applied to a new snap or to an ended group.
        /// </summary>
        private void _findSnapWidgets(Logic.Tutorial.SnapData data, Form form)
        {
            foreach (var info in data.widgets)
            {
                _findSnapWidget(data, info, form);
                if (_currentSnap == null || _currentSnap != data) break;
            }
        }

        /// <summary>
        /// Depth-first search that stops at the first button on each branch, so buttons nested
        /// inside a button are not added. Each found button is subscribed and paired with the same
        /// info.
        /// </summary>
        private void _addAllChildButtons(Widget widget, Logic.Tutorial.SnapData.WidgetInfo info)
        {
            if (widget != null)
            {
                ButtonWidget button = widget as ButtonWidget;
                if (button != null)
                {
                    button.pressed += _onButtonPressed;
                    _currentWidgets.Add(new TutorialWidget(button, info));
                }
                else
                {
                    foreach (var childWidget in widget.ChildList)
                    {
                        _addAllChildButtons(childWidget, info);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes through _instance's snap type. TouchAreasWithoutAction areas are highlighted
        /// and receive touches but do not advance the snap when tapped.
        /// </summary>
        private void _addAllChildTouchAreas(Widget widget, Logic.Tutorial.SnapData.WidgetInfo info)
        {
            if (widget != null)
            {
                TouchAreaWidget touchArea = widget as TouchAreaWidget;
                if (touchArea != null)
                {
                    if (_instance._currentSnap.widgetType != Logic.Tutorial.WidgetType.TouchAreasWithoutAction)
                    {
                        touchArea.tapped += _onTapped;
                    }
                    _currentWidgets.Add(new TutorialWidget(touchArea, info));
                }
                else
                {
                    foreach (var childWidget in widget.ChildList)
                    {
                        _addAllChildTouchAreas(childWidget, info);
                    }
                }
            }
        }

        /// <summary>
        /// Finds and subscribes targets for one widget info by the snap's widget type. Nothing is
        /// found without a form. Several types skip the snap at once instead, when the expected
        /// action can no longer happen.
        /// </summary>
        private void _findSnapWidget(Logic.Tutorial.SnapData data, Logic.Tutorial.SnapData.WidgetInfo info, Form form)
        {
            if (form != null)
            {
                switch (data.widgetType)
                {
                    case Logic.Tutorial.WidgetType.Button:
                        {
                            Widget widget = form.FindDescendant<Widget>(cur => cur != null && cur.Name == info.name);
                            if (widget != null)
                            {
                                ButtonWidget button = widget as ButtonWidget;
                                if (button != null)
                                {
                                    button.pressed += _onButtonPressed;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.VisibleButton:
                        {
                            // Only a button whose whole screen rect lies inside its visible
                            // (clipped) rect qualifies; a button scrolled half out of a list is
                            // passed over.
                            ButtonWidget button = form.FindDescendant<ButtonWidget>(cur => cur != null && cur.Name == info.name && cur.ScreenVisibleRect().Contains(cur.ScreenRect));
                            if (button != null)
                            {
                                button.pressed += _onButtonPressed;
                                _currentWidgets.Add(new TutorialWidget(button, info));
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.ShopSlot:
                        {
                            // Matches the slot's proto by short name or by type name. The buy
                            // button is added before the slot, and only the button advances the
                            // snap.
                            ShopSlotWidget slot = form.FindDescendant<ShopSlotWidget>(curSlot => curSlot != null && curSlot.Proto != null && (curSlot.Proto.shortName == info.name || curSlot.Proto.type.ToString() == info.name));
                            if (slot != null)
                            {
                                if (slot.buyButton != null)
                                {
                                    slot.buyButton.pressed += _onButtonPressed;
                                    _currentWidgets.Add(new TutorialWidget(slot.buyButton, info));
                                }
                                _currentWidgets.Add(new TutorialWidget(slot, info));
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.UseShopSlot:
                        {
                            // Takes the first slot whose isUseItem is true; info.name is not used.
                            ShopSlotWidget slot = form.FindDescendant<ShopSlotWidget>(curSlot => curSlot != null && curSlot.isUseItem());
                            if (slot != null)
                            {
                                if (slot.buyButton != null)
                                {
                                    slot.buyButton.pressed += _onButtonPressed;
                                    _currentWidgets.Add(new TutorialWidget(slot.buyButton, info));
                                }
                                _currentWidgets.Add(new TutorialWidget(slot, info));
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.Buttons:
                    case Logic.Tutorial.WidgetType.ButtonsWaitAction:
                        {
                            foreach (var widget in form.SelectDescendantsByName(info.name))
                            {
                                _addAllChildButtons(widget, info);
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.TouchAreas:
                    case Logic.Tutorial.WidgetType.TouchAreasWithoutAction:
                        {
                            foreach (var widget in form.SelectDescendantsByName(info.name))
                            {
                                _addAllChildTouchAreas(widget, info);
                            }
                            break;
                        }

                    // Highlights the whole form. No event is subscribed, so the snap advances
                    // through other actions.
                    case Logic.Tutorial.WidgetType.AllowForm:
                        if (form != null)
                        {
                            _currentWidgets.Add(new TutorialWidget(form, info));
                        }
                        break;

                    // Finds the named container, then the first item widget in it whose item is a
                    // present.
                    case Logic.Tutorial.WidgetType.Present:
                        {
                            Widget itemWidget = form.FindDescendantByName(info.name);
                            if (itemWidget != null)
                            {
                                TouchAreaWidget button = itemWidget.FindDescendant<Studio.ActionsPanel.ItemWidget>(cur => cur != null && cur.GetItem() != null && cur.GetItem().isPresent());
                                if (button != null)
                                {
                                    button.tapped += _onTapped;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.Pandora:
                        {
                            Widget itemWidget = form.FindDescendantByName(info.name);
                            if (itemWidget != null)
                            {
                                // Same as Present, but for a Pandora item whose tc is above zero.
                                TouchAreaWidget button = itemWidget.FindDescendant<Studio.ActionsPanel.ItemWidget>(cur => cur != null && cur.GetItem() != null && cur.GetItem().isPandora() && ((Logic.PandoraBox)cur.GetItem()).tc > 0);
                                if (button != null)
                                {
                                    button.tapped += _onTapped;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.Ticket:
                        {
                            Widget itemWidget = form.FindDescendantByName(info.name);
                            if (itemWidget != null)
                            {
                                TouchAreaWidget button = itemWidget.FindDescendant<Studio.ActionsPanel.TicketWidget>(cur => cur != null);
                                if (button != null)
                                {
                                    button.tapped += _onTapped;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.LevelUp:
                        {
                            Widget itemWidget = form.FindDescendantByName(info.name);
                            if (itemWidget != null)
                            {
                                TouchAreaWidget button = itemWidget.FindDescendant<Studio.ActionsPanel.LevelUpWidget>(cur => cur != null);
                                if (button != null)
                                {
                                    button.tapped += _onTapped;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }
                        
                    case Logic.Tutorial.WidgetType.Letter:
                        {
                            Widget itemWidget = form.FindDescendantByName(info.name);
                            if (itemWidget != null)
                            {
                                TouchAreaWidget button = itemWidget.FindDescendant<Studio.ActionsPanel.ReadMailWidget>(cur => cur != null);
                                if (button != null)
                                {
                                    button.tapped += _onTapped;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }

                    // A matching slot that cannot be dragged skips the snap. If no slot matches,
                    // nothing is added and OnLateUpdate keeps searching.
                    case Logic.Tutorial.WidgetType.BeginDragItem:
                        {
                            ItemSlotWidget slot = form.FindDescendant<ItemSlotWidget>(curSlot => curSlot != null && curSlot.Item != null && (curSlot.Item.proto.shortName == info.name || curSlot.Item.type.ToString() == info.name));
                            if (slot != null && slot.Item != null)
                            {
                                if (slot.canDrag)
                                {
                                    slot.beginDrag += _onBeginDrag;
                                    _currentWidgets.Add(new TutorialWidget(slot, info));
                                }
                                else
                                {
                                    _activateNextSnap(_currentForm);
                                }
                            }
                            break;
                        }

                    // Only searched while a drag is running. Without a drag source the drop has
                    // already happened, so the snap is skipped. The named widget is used if it is
                    // a slot, otherwise its first slot.
                    case Logic.Tutorial.WidgetType.EndDragItem:
                        {
                            if (ItemSlotWidget.DragSrc != null)
                            {
                                Widget itemWidget = form.FindDescendantByName(info.name);
                                if (itemWidget != null)
                                {
                                    ItemSlotWidget slot = itemWidget as ItemSlotWidget;
                                    if (slot == null)
                                        slot = itemWidget.FindDescendant<ItemSlotWidget>(curSlot => curSlot != null);
                                    if (slot != null)
                                    {
                                        slot.endDrag += _onEndDrag;
                                        _currentWidgets.Add(new TutorialWidget(slot, info));
                                    }
                                }
                            } else {
                                _activateNextSnap (_currentForm);
                            }
                            break;
                        }

                    // Like EndDragItem, but a nested slot must have no item proto, so the target
                    // is an empty slot.
                    case Logic.Tutorial.WidgetType.EndDragEmptySlot:
                        {
                            if (ItemSlotWidget.DragSrc != null)
                            {
                                Widget itemWidget = form.FindDescendantByName(info.name);
                                if (itemWidget != null)
                                {
                                    ItemSlotWidget slot = itemWidget as ItemSlotWidget;
                                    if (slot == null)
                                        slot = itemWidget.FindDescendant<ItemSlotWidget>(curSlot => curSlot != null && curSlot.ItemProto == null);
                                    if (slot != null)
                                    {
                                        slot.endDrag += _onEndDrag;
                                        _currentWidgets.Add(new TutorialWidget(slot, info));
                                    }
                                }
                            } else {
                                _activateNextSnap (_currentForm);
                            }
                            break;
                        }

                    // Waits for the battle to finish, or skips the snap if it already has. No
                    // widget is added, so there is nothing to highlight.
                    case Logic.Tutorial.WidgetType.BattleFinish:
                        {
                            BattleArenaForm battleArenaForm = _currentForm as BattleArenaForm;
                            if (battleArenaForm != null)
                            {
                                if (!battleArenaForm.IsFinished)
                                {
                                    battleArenaForm.battleFinished += _onBattleFinished;
                                }
                                else
                                {
                                    _activateNextSnap(_currentForm);
                                }
                            }
                            break;
                        }

                    // Highlights the action grid's first touch area, narrowed by setting
                    // info.offset to the slot's rect. A tap reports Touch, the slot becoming
                    // Extinct reports AbilityApplied, and the battle ending reports
                    // BattleFinished. Slots already Extinct are not used.
                    case Logic.Tutorial.WidgetType.BattleAbility:
                        {
                            BattleArenaForm battleArenaForm = _currentForm as BattleArenaForm;
                            if (battleArenaForm != null)
                            {
                                if (!battleArenaForm.IsFinished)
                                {
                                    battleArenaForm.battleFinished += _onBattleAbilityFinished;
                                    BattleManagedActionsWidget manageActionsWidget = battleArenaForm.FindDescendant<BattleManagedActionsWidget>(curSlot => curSlot != null);
                                    if (manageActionsWidget != null)
                                    {
                                        BattleAbilitySlot slot = manageActionsWidget.GetSlotByShortName(info.name);
                                        if (slot != null && slot.SlotState != BattleActionsGrid.SlotState.Extinct)
                                        {
                                            slot.onChangeState += _onBattleAbilitySlotChangeState;
                                            _battleAbilitySlots.Add(slot);
                                            TouchAreaWidget button = manageActionsWidget.FindDescendant<TouchAreaWidget>(curSlot => curSlot != null);
                                            button.tapped += _onTapped;
                                            info.offset = slot.SlotRect;
                                            _currentWidgets.Add(new TutorialWidget(button, info));
                                        }
                                    }
                                }
                                else
                                {
                                    _activateNextSnap(_currentForm);
                                }
                            }
                            break;
                        }

                    // Like BattleAbility, but it also pauses the battle whenever the battle's
                    // start command finishes; Touch and release resume it.
                    case Logic.Tutorial.WidgetType.BattleStartAbility:
                        {
                            BattleArenaForm battleArenaForm = _currentForm as BattleArenaForm;
                            if (battleArenaForm != null)
                            {
                                if (!battleArenaForm.IsFinished)
                                {
                                    battleArenaForm.battleController.OnStartCommandFinish += _onStartCommandFinish;
                                    battleArenaForm.battleFinished += _onBattleAbilityFinished;
                                    BattleManagedActionsWidget manageActionsWidget = battleArenaForm.FindDescendant<BattleManagedActionsWidget>(curSlot => curSlot != null);
                                    if (manageActionsWidget != null)
                                    {
                                        BattleAbilitySlot slot = manageActionsWidget.GetSlotByShortName(info.name);
                                        if (slot != null && slot.SlotState != BattleActionsGrid.SlotState.Extinct)
                                        {
                                            slot.onChangeState += _onBattleAbilitySlotChangeState;
                                            _battleAbilitySlots.Add(slot);
                                            TouchAreaWidget button = manageActionsWidget.FindDescendant<TouchAreaWidget>(curSlot => curSlot != null);
                                            button.tapped += _onTapped;
                                            info.offset = slot.SlotRect;
                                            _currentWidgets.Add(new TutorialWidget(button, info));
                                        }
                                    }
                                }
                                else
                                {
                                    _activateNextSnap(_currentForm);
                                }
                            }
                            break;
                        }

                    // Uses the active fight button from the map's socket; info.name is not used.
                    case Logic.Tutorial.WidgetType.Fight:
                        {
                            Map.FightButtonWidget selected = Map.FightButtonSocket.GetActiveFightButton();
                            if (selected != null)
                            {
                                ButtonWidget button = selected.Fight;
                                if (button != null)
                                {
                                    button.pressed += _onButtonPressed;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.QuestFight:
                        {
                            Map.FightButtonWidget selected = Map.FightButtonSocket.GetActiveQuestButton();
                            if (selected != null)
                            {
                                ButtonWidget button = selected.Fight;
                                if (button != null)
                                {
                                    button.pressed += _onButtonPressed;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }

                            break;
                        }

                    // Takes the first world-visible task quest icon.
                    case Logic.Tutorial.WidgetType.TaskQuest:
                        {
                            Map.TaskQuestIcon questIcon = form.FindDescendant<Map.TaskQuestIcon>(cur => cur != null && cur.worldVisible == true);
                            if (questIcon != null)
                            {
                                questIcon.pressed += _onPressed;
                                _currentWidgets.Add(new TutorialWidget(questIcon, info));
                            }
                            break;
                        }

                    case Logic.Tutorial.WidgetType.Quest:
                        {
                            Map.QuestIconWidget questIcon = form.FindDescendant<Map.QuestIconWidget>(cur => cur != null && cur.worldVisible == true);
                            if (questIcon != null)
                            {
                                questIcon.pressed += _onPressed;
                                _currentWidgets.Add(new TutorialWidget(questIcon, info));
                            }
                            break;
                        }

                    // Takes the first enabled ability slot inside the named container, then that
                    // slot's first touch area.
                    case Logic.Tutorial.WidgetType.Ability:
                        {
                            Widget itemWidget = form.FindDescendantByName(info.name);
                            if (itemWidget != null)
                            {
                                AbilitySlotWidget slot = itemWidget.FindDescendant<AbilitySlotWidget>(curSlot => curSlot != null && curSlot.SlotEnabled == true);
                                if (slot != null)
                                {
                                    TouchAreaWidget button = slot.FindDescendant<TouchAreaWidget>(curSlot => curSlot != null);
                                    button.tapped += _onTapped;
                                    _currentWidgets.Add(new TutorialWidget(button, info));
                                }
                            }
                            break;
                        }

                    // Advances when the training widget's animation completes, not on a tap.
                    case Logic.Tutorial.WidgetType.TrainingProgram:
                        {
                            TrainingProgramWidget trainingWidget = form.FindDescendant<TrainingProgramWidget>(cur => cur != null && cur.Name == info.name);
                            if (trainingWidget != null)
                            {
                                trainingWidget.animComplete += _onAnimComplete;
                                _currentWidgets.Add(new TutorialWidget(trainingWidget, info));
                            }
                            break;
                        }

                    // Pauses the battle for this snap; _releaseCurrentWidgets resumes it when the
                    // snap changes.
                    case Logic.Tutorial.WidgetType.BattlePause:
                        {
                            BattleArenaForm battleArenaForm = _currentForm as BattleArenaForm;
                            if (battleArenaForm != null)
                            {
                                battleArenaForm.PauseBattle();
                            }
                            break;
                        }

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Raised by the battle controller during start-ability snaps; the battle is paused again
        /// each time a start command finishes.
        /// </summary>
        private void _onStartCommandFinish()
        {
            BattleArenaForm battleArenaForm = _currentForm as BattleArenaForm;
            if (battleArenaForm != null)
            {
                battleArenaForm.PauseBattle();
            }
        }

        /// <summary>
        /// Collects touchable widgets from the snap's names: by widget name, by exact class name,
        /// or by class name taking a touch area itself, or else its direct children. Empty names
        /// are skipped. For end-drag snaps every other item slot becomes touchable and subscribed,
        /// so a drop on a wrong slot reaches _onEndDrag and ends the group.
        /// </summary>
        private void _findTouchableWidgets(Logic.Tutorial.SnapData data, Form form)
        {
            if (form != null)
            {
                switch (data.touchableWidgetType)
                {
                    case Logic.Tutorial.TouchableWidgetType.ByName:
                        {
                            foreach (var name in data.touchableWidgets)
                            {
                                if (!string.IsNullOrEmpty(name))
                                {
                                    foreach (var touchableWidget in form.SelectDescendantsByName(name))
                                    {
                                        _touchableWidgets.Add(touchableWidget);
                                    }
                                }
                            }
                            break;
                        }

                    case Logic.Tutorial.TouchableWidgetType.ByTypeName:
                        {
                            foreach (var name in data.touchableWidgets)
                            {
                                if (!string.IsNullOrEmpty(name))
                                {
                                    foreach (var widget in form.SelectDescendantsByType<Widget>())
                                    {
                                        if (widget.GetType().Name == name)
                                        {
                                            _touchableWidgets.Add(widget);
                                        }
                                    }
                                }
                            }
                            break;
                        }

                    case Logic.Tutorial.TouchableWidgetType.AreaByTypeName:
                        {
                            foreach (var name in data.touchableWidgets)
                            {
                                if (!string.IsNullOrEmpty(name))
                                {
                                    foreach (var widget in form.SelectDescendantsByType<Widget>())
                                    {
                                        if (widget.GetType().Name == name)
                                        {
                                            TouchAreaWidget touchAreaWidget = widget as TouchAreaWidget;
                                            if (touchAreaWidget != null)
                                            {
                                                _touchableWidgets.Add(touchAreaWidget);
                                            }
                                            else
                                            {
                                                foreach (var childWidget in widget.ChildList)
                                                {
                                                    _touchableWidgets.Add(childWidget);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                }

                switch (data.widgetType)
                {
                    case Logic.Tutorial.WidgetType.EndDragItem:
                    case Logic.Tutorial.WidgetType.EndDragEmptySlot:
                        foreach (var widget in form.SelectDescendantsByType<ItemSlotWidget>())
                        {
                            if (!_currentWidgets.Exists(w => w.widget == widget))
                            {
                                widget.endDrag += _onEndDrag;
                                _touchableWidgets.Add(widget);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Static, so subscribing and unsubscribing use the same delegate whichever instance is
        /// running. The button unsubscribes itself unless the snap is ButtonsWaitAction, even if it
        /// is not a current target. Only a current target advances the snap.
        /// </summary>
        private static void _onButtonPressed(ButtonWidget button)
        {
            if (_instance != null)
            {
                if (_instance._currentSnap.widgetType != Logic.Tutorial.WidgetType.ButtonsWaitAction)
                {
                    button.pressed -= _onButtonPressed;
                }
                if (_instance._currentWidgets.Exists(w => w.widget == button))
                {
                    _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
                }
            }
        }

        /// <summary>
        /// One-shot: the slot unsubscribes whether or not it is still a target.
        /// </summary>
        private static void _onBeginDrag(ItemSlotWidget item)
        {
            item.beginDrag -= _onBeginDrag;
            if (_instance != null && _instance._currentWidgets.Exists(w => w.widget == item))
            {
                _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
            }
        }

        /// <summary>
        /// Advances when the reported slot or the drag destination is a target; any other drop ends
        /// the group. Only the widget that raised the event unsubscribes. Afterwards any open
        /// InventoryUseButton form is destroyed.
        /// </summary>
        private static void _onEndDrag(ItemSlotWidget item, ItemSlotWidget slot)
        {
            item.endDrag -= _onEndDrag;
            if (_instance != null)
            {
                if (_instance._currentWidgets.Exists(w => w.widget == slot) || _instance._currentWidgets.Exists(w => w.widget == ItemSlotWidget.DragDst))
                {
                    _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
                }
                else
                {
                    _instance._activateNewGroup();
                }

                Form form = _findFormByType<Gui.InventoryUseButton>();
                if (form != null)
                {
                    form.Destroy();
                }
            }
        }

        /// <summary>
        /// Unsubscribes only when the widget is still a current target, so presses on stale widgets
        /// keep them subscribed.
        /// </summary>
        private static void _onPressed(ButtonWidget widget)
        {
            if (_instance != null && _instance._currentWidgets.Exists(w => w.widget == widget))
            {
                widget.pressed -= _onPressed;
                _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
            }
        }

        /// <summary>
        /// Same rule as _onPressed: only a current target unsubscribes and advances.
        /// </summary>
        private static void _onTapped(TouchAreaWidget widget)
        {
            if (_instance != null && _instance._currentWidgets.Exists(w => w.widget == widget))
            {
                widget.tapped -= _onTapped;
                _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
            }
        }

        /// <summary>
        /// Reported as a Touch action, so the snap advances only if its actionType is Touch.
        /// Battles other than the current form only unsubscribe.
        /// </summary>
        private static void _onBattleFinished(BattleArenaForm form)
        {
            form.battleFinished -= _onBattleFinished;
            if (_instance != null && _instance._currentForm == form)
            {
                _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
            }
        }

        /// <summary>
        /// Reported as BattleFinished, which _tryActivateNextSnap accepts whatever the snap's
        /// actionType.
        /// </summary>
        private static void _onBattleAbilityFinished(BattleArenaForm form)
        {
            form.battleFinished -= _onBattleAbilityFinished;
            if (_instance != null && _instance._currentForm == form)
            {
                _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.BattleFinished, null);
            }
        }

        /// <summary>
        /// Only the Extinct state matters. It unsubscribes the slot and reports AbilityApplied,
        /// which advances only snaps waiting for that action.
        /// </summary>
        private static void _onBattleAbilitySlotChangeState(BattleAbilitySlot slot)
        {
            if(slot.SlotState == BattleActionsGrid.SlotState.Extinct)
            {
                slot.onChangeState -= _onBattleAbilitySlotChangeState;
                if (_instance != null)
                {
                    _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.AbilityApplied, null);
                }
            }
        }

        /// <summary>
        /// One-shot: the widget unsubscribes first, then advances only if it is still a current
        /// target.
        /// </summary>
        private static void _onAnimComplete(TrainingProgramWidget widget)
        {
            widget.animComplete -= _onAnimComplete;
            if (_instance != null && _instance._currentWidgets.Exists(w => w.widget == widget))
            {
                _instance._tryActivateNextSnap(Logic.Tutorial.ActionType.Touch, null);
            }
        }
    }
}
