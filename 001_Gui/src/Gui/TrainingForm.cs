/*
 * Drives the training screen, where the player picks one of three masters from tab buttons.
 * UpdateFormState switches the portrait, stats tab and action-button panels from four inputs: the
 * hero's remaining ups, whether the chosen master has a program, whether that master is the hero's
 * own, and the costs. Action buttons send train.* network queries, and OnUpdateData redraws the
 * form and refreshes the ability slot row, which is built once from every master's abilities.
 * AnimateAbilities sweeps a tail effect along the slots, stops on the program's ability and flies
 * a copy of it to the program widget. The program widget's completion event then closes the wait
 * overlay and clears IsAnimating.
 */
using System;
using System.Collections.Generic;
using Common;
using Logic;
using static GameCore;
using Gui;
using TweenEngine;
using Animations;
using Audio;
using proto.protobuf.util;

namespace Gui
{
    public class TrainingForm : MainForm
	{
		/// <summary>
		/// Member names go through ToString to _tabsStates.Switch, so each name must match a state
		/// name of that switch widget.
		/// </summary>
		private enum TabStateTags
		{
            Start,
            Level,
            Questions,
            Graphics
		}

		/// <summary>
		/// Values equal master ids. Tab button Tags are parsed into this enum, and master ids are
		/// cast back to names to find a tab. An id outside 1..3 turns into a digit string that
		/// matches no tab.
		/// </summary>
		private enum MastersTags
		{
            Master1 = 1,
            Master2 = 2,
            Master3 = 3
		}

        /// <summary>
        /// Names passed to _buttonsStates.Switch. One is used whenever only _knowProgramButton is
        /// set up, and Two when the chosen master is the hero's own (or the hero has none) and a
        /// program is ready.
        /// </summary>
        private enum ButtonCountTags
        {
            None,
            One,
            Two
        }

        [BindWidgetAttribute("switch_buttons")]
        private SwitchWidget _buttonsStates;

        [BindWidgetAttribute("label_available")]
        private TextWidget _labelAvailable;

		[BindWidgetAttribute("switch_stats")]
		private SwitchWidget _tabsStates;

		[BindWidgetAttribute("switch_portraits")]
		private SwitchWidget _mastersStates;

		[BindWidgetAttribute("masters_tabs")]
		private ButtonGroupWidget _tabButtons;

		[BindWidgetAttribute("retry_widget")]
		private Widget _retryWidget;

		[BindWidgetAttribute("button_retry")]
		private ButtonWidget _retryButton;

        [BindWidgetAttribute("button_reset_style")]
        private ButtonWidget _resetStyleButton;

		[BindWidgetAttribute("button_left")]
		private ButtonWidget _changeProgramButton;
		
        [BindWidgetAttribute("button_center")]
		private ButtonWidget _knowProgramButton;
		
        [BindWidgetAttribute("button_right")]
		private ButtonWidget _applyButton;

		[BindWidgetAttribute("graphic")]
		private TrainingProgramWidget _programStats;

		[BindWidgetAttribute("abilities_slots")]
		private Widget _abilsWidget;

		/// <summary>
		/// A carrier spawned once in _OnConstructed that holds _flyAbil. It moves a copy of the
		/// highlighted slot from the slot's screen position to the program widget, and it stays
		/// hidden between flights.
		/// </summary>
		private FlyingWidget _flyWidget;
		private AbilitySlotWidget _flyAbil;

		private const string _PRIVATE_MASTER_WIDGET_NAME = "my_master_icon";
		/// <summary>
		/// -1 means no master is picked, and UpdateFormState then shows the neutral state. It only
		/// ever takes the id of a master that GameData returns.
		/// </summary>
		private int _selectedMasterId = -1;
        /// <summary>
        /// Set together with _canRollback by SetTryCount. It is handed to TrainingRollbackForm once
        /// the train.get reply arrives.
        /// </summary>
        private int _rollbackPrice;
        private bool _canRollback;
		/// <summary>
		/// Makes the slot row get built only once per form, on the first update where the hero id
		/// is positive.
		/// </summary>
		private bool _abilitiesInited;
        /// <summary>
        /// Shared key, so that the overlay opened in AnimateAbilities is closed by either hide
        /// call.
        /// </summary>
        private const string WAIT_PARAM = "trainingAnimateAbilities";
        public bool IsAnimating {get; set;}

        /// <summary>
        /// The three costs are set from outside this class, shown in button labels and checked
        /// against the hero's reals or stars before a query is sent. Left unset they are 0, so the
        /// checks pass.
        /// </summary>
        public int ChangeCost { get; set; }
        public int LookCost { get; set; }
        public int RefreshCost { get; set; }


        /// <summary>
        /// Keyed by ability proto id, this holds the same Ability objects the slots display, so
        /// hints set through ParseAbilityHints reach what is on screen.
        /// </summary>
        private Dictionary<int, Ability> _abilities = new Dictionary<int, Ability>();
        /// <summary>
        /// Filled by _initAbils in ascending proto id order. AnimateAbilities indexes into this
        /// list.
        /// </summary>
        private List<AbilitySlotWidget> _abilsOrdered = new List<AbilitySlotWidget>();
        /// <summary>
        /// Records the handler that _setBtnAction attached to each button so it can be detached
        /// before a new one goes on.
        /// </summary>
        private Dictionary<ButtonWidget, Action<ButtonWidget>> _listenersDict = new Dictionary<ButtonWidget, Action<ButtonWidget>>();

		public TrainingForm()
		{
            
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("TrainingForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			// Every master tab goes to one handler, and the master is read from the pressed
			// button's Tag.
			foreach (ButtonWidget btn in _tabButtons.Buttons)
			{
				btn.pressed += _OnSelectMasterClick;
			}
			
			_applyButton.pressed += _OnTrainProgram;
            _applyButton.Text = TextManager.Singleton.ParseAndFormat("TRAINING_APPLY");
            _changeProgramButton.pressed += _OnRefreshProgram;
			_retryButton.pressed += _OnRollbackPressed;
            _resetStyleButton.pressed += _OnChangeStyle;
			
			// The carrier takes an ability slot's size and is attached to the form itself so it
			// can travel across the whole form.
			_flyWidget = Spawn<FlyingWidget>();
			_flyAbil = Spawn<AbilitySlotWidget>();
			_flyWidget.Rect = _flyAbil.Rect;
			_flyWidget.AttachTo(this);
			_flyAbil.AttachTo(_flyWidget);
			_flyWidget.animationComplete += _flightComplete;
			_flyWidget.Visible = false;

		    // Last link of the animation chain, raised when the program widget's star effect ends.
		    // It closes the overlay, restores the clock, clears IsAnimating and sets flag 512
		    // again.
		    _programStats.animComplete += (TrainingProgramWidget w) => 
		        {
		            WaitForm.hide(WAIT_PARAM);
		            WaitForm.EnableClock(true);
		            IsAnimating = false;
                    GameData.storedHeroData.addFlag(512, true);
    		    };
			
			SoundManager.PlayAmbientSound(SoundManager.AmbientType.Dzen);
		    NetworkClient.SendQuery("get.tryCnt", null);

		    // Once the programs reply arrives (10 s timeout), the hero's own master tab gets its
		    // marker and is pressed.
		    NetworkClient.SendQuery("train.programs", null, true, 10.0f).addEventListener(delegate(Logic.Event e)
		        {
		            _updateButtons(true);
		            return false;
		        });

            if (_heroData != null)
		        _heroData.setConversionFlag(21, true);
        }

		protected override void _OnDestroyed()
		{
            GameData.notificationData.clearNotification("lvlup");
            base._OnDestroyed();
		}

		/// <summary>
		/// _knowProgramButton runs a different action depending on state. Removing the stored
		/// previous handler first leaves one action attached, so one press can't run both
		/// _OnChangeProgram and _OnGetKnowPrograms. Handlers added with += elsewhere are not
		/// tracked here.
		/// </summary>
		private void _setBtnAction(ButtonWidget btn, Action<ButtonWidget> action)
		{
		    Action<ButtonWidget> val = null;
		    if (_listenersDict.TryGetValue(btn, out val))
				if (val != null)
					btn.pressed -= _listenersDict[btn];

		    btn.pressed += action;
		    _listenersDict[btn] = action;
		}

		/// <summary>
		/// Order matters: form state first, then slot data refreshed from GameData, then the
		/// one-time slot build, then rollback visibility. On the first call slots have no Ability
		/// yet, so _updateAbilities skips them.
		/// </summary>
		public override void OnUpdateData()
		{
			UpdateFormState();
			if(_heroData != null)
				_updateAbilities();
		    if (!_abilitiesInited && _heroData != null && _heroData.id > 0)
		    {
		        _initMastersAbilities();
		        _abilitiesInited = true;
		    }

			_updateRollback();
		}

		/// <summary>
		/// SortedDictionary serves as a set of unique ids in ascending order. For example, masters
		/// with {5,3} and {3,7} give 3, 5, 7.
		/// </summary>
		private void _initMastersAbilities()
		{
			var masters = GameData.getMasters();
			var availableAbilities = new SortedDictionary<int, int>();
            // Потому что у мастеров возможны дубликаты!!!
			foreach (MasterData md in masters.Values)
			{
                if (md != null && md.abilities != null)
                    foreach (int ability in md.abilities)
                        availableAbilities[ability] = ability;
			}
			_initAbils(availableAbilities);
		}

        /// <summary>
        /// Walks abilities in ascending order alongside _abilsWidget's children in order. A child
        /// is used up only when an ability passes the requirement check and the child is an
        /// AbilitySlotWidget. Abilities left over after the last child are dropped, and children
        /// left over keep their earlier content.
        /// </summary>
        private void _initAbils(SortedDictionary<int, int> availableAbilities)
        {
            if (_abilsWidget == null)
            {
                return;
            }
            _abilsOrdered.Clear();
            int totalAbilCount = availableAbilities.Count;
            int curAbilsCount = 0;
            var child = _abilsWidget.FirstChild;
            foreach (var kv in availableAbilities)
			{
				if (child != null && curAbilsCount < totalAbilCount)
				{
				    var apr = GameData.abilityProto(kv.Value);

                    if (apr != null)
                    {
						int requirement = apr.checkRequirements(_heroData);
						// Будем показывать только стили, которые изучены и можно доучиться
						if ((requirement & 6) == 0)
						{
							Ability abil = null;
							// The cached object is reused when present. A new one is marked
							// isMaster, given the level from GameData, then filled from the hero's
							// own ability when the hero has one.
							if (!_abilities.TryGetValue(kv.Value, out abil) || abil == null)
							{
								Ability a = GameData.findAbility(kv.Value, _heroData.id);
								abil = new Ability();
								abil.isMaster = true;
								abil.protoId = kv.Value;
								abil.lvl = GameData.getAbilityLevel(kv.Value, _heroData.id);
								if (a != null)
									abil.copy(a);
								_abilities[kv.Value] = abil;
							}
							var slot = child.Value as AbilitySlotWidget;
							if (slot != null)
							{
								slot.setData(abil);
								// Shown disabled until its level is above 0.
								slot.SlotEnabled = abil.lvl > 0;
								slot.AddHintParam("train", true);
								_abilsOrdered.Add(slot);
								child = child.Next;
							}
						}
                    }
				}   
            }
		}

		/// <summary>
		/// The train.get reply only triggers _OnRetryRequest, which passes the stored price to
		/// TrainingRollbackForm.
		/// </summary>
		private void _OnRollbackPressed(ButtonWidget b)
		{
            // Проверю текущее время, и точную цену отката (так как она могла уже измениться в пределах дня)
            NetworkClient.SendQuery("train.get", null, true).addEventListener(new EventDispatcher.dispatchHandlerDelegate(_OnRetryRequest));
		}

        private void _OnChangeStyle(ButtonWidget b)
        {
            ChangeStyleForm.Show();
        }

		private bool _OnRetryRequest(Logic.Event e)
		{
            TrainingRollbackForm.RollbackCost = _rollbackPrice;
            return false;
		}

		/// <summary>
		/// The reals check runs for every master, unlike look and change. Flag 512 is removed
		/// before the query and only _onRequest puts it back, on success.
		/// </summary>
		private void _OnRefreshProgram(ButtonWidget b)
		{
            if (RefreshCost > _heroData.reals)
            {
                MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS));
                return;
            }

            var master = GameData.getMaster(_selectedMasterId);
			if (master != null)
            {
                GameData.storedHeroData.removeFlag(512);
                var query = new Logic.ProtocolModels.TrainHeroRefreshRequestProtocolModel { masterId = _selectedMasterId};
                NetworkClient.SendQuery("train.refresh", query, true, 15.0f).addEventListener(_onRequest);

            }
		}

        private void _OnGetKnowPrograms(ButtonWidget b)
        {
            // The stars check is skipped only when the selected master is the hero's current one.
            // With no current master (a negative id) it still applies.
            if (_selectedMasterId != GameData.currentMasterID && LookCost > _heroData.stars)
            {
                MessageForm.BuyStars(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_STARS));
                return;
            }

            var master = GameData.getMaster(_selectedMasterId);
			if (master != null)
            {
                GameData.storedHeroData.removeFlag(512);
                var query = new Logic.ProtocolModels.TrainHeroRefreshRequestProtocolModel { masterId = _selectedMasterId};
                NetworkClient.SendQuery("train.look", query, true, 15.0f).addEventListener(_onRequest);

            }
		}

        /// <summary>
        /// Same check pattern with ChangeCost against reals. This path does not touch flag 512 and
        /// adds no listener.
        /// </summary>
        private void _OnChangeProgram(ButtonWidget b)
        {
            if (_selectedMasterId != GameData.currentMasterID && ChangeCost > _heroData.reals)
            {
                MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS));
                return;
            }

            var master = GameData.getMaster(_selectedMasterId);
			if (master != null)
			{
                var query = new Logic.ProtocolModels.TrainHeroRefreshRequestProtocolModel { masterId = _selectedMasterId};
                NetworkClient.SendQuery("train.change", query, true, 15.0f);
			}
        }

		/// <summary>
		/// No cost check here. Flag 512 is handled as in the refresh and look handlers.
		/// </summary>
		private void _OnTrainProgram(ButtonWidget b)
		{
            var master = GameData.getMaster(_selectedMasterId);
			if (master != null)
            {
                GameData.storedHeroData.removeFlag(512);
                var query = new Logic.ProtocolModels.TrainHeroRefreshRequestProtocolModel { masterId = _selectedMasterId};
                NetworkClient.SendQuery("train.apply", query, true, 15.0f).addEventListener(_onRequest);

            }
		}

		/// <summary>
		/// Only a successful reply puts flag 512 back, so after a failure the flag the sender
		/// removed stays off.
		/// </summary>
		private bool _onRequest(Logic.Event e)
		{
			var evt = e as NetworkQueryEvent;
			if (evt.isSuccess)
			{
				GameData.storedHeroData.addFlag(512, true);
			}

			return true;
		}

		private void _OnSelectMasterClick(ButtonWidget b)
		{
			// Tags are matched without regard to case, for example "master2" gives 2. A Tag that
			// is no member name makes Enum.Parse throw.
			int mtag = (int)Enum.Parse(typeof(MastersTags), b.Tag, true);
			var master = GameData.getMaster(mtag);

			var oldId = _selectedMasterId;
			if (master != null)
				_selectedMasterId = master.id;

			// Clicking the already selected tab does not redraw the form.
			if (_selectedMasterId != oldId)
			{
				UpdateFormState();
			}
		}

		/// <summary>
		/// Each slot's Ability object is cleared and copied again from the hero's current ability,
		/// so level changes after training show up. If the hero no longer has the ability, the
		/// cleared values stay.
		/// </summary>
		private void _updateAbilities()
		{
			if (_abilsWidget != null)
			{
				foreach (var w in _abilsWidget.ChildList)
				{
					var slot = w as AbilitySlotWidget;
					if (slot != null)
					{
						var abil = slot.getData() as Ability;
						if (abil != null)
						{
							abil.clear();
							var ability = GameData.findAbility(abil.protoId, _heroData.id);
							if (ability != null)
							{
								abil.copy(ability);
							}
							slot.setData(abil);
							slot.SlotEnabled = abil.lvl > 0;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// For example, with currentMasterID 2 and master 2 selected with a program: Graphics tab,
		/// Two buttons, and the change button priced with RefreshCost. With master 3 selected and
		/// no program: Questions tab, One button, LookCost in stars, and _OnGetKnowPrograms
		/// attached.
		/// </summary>
		public void UpdateFormState()
		{
			_updateButtons(false);
			// Cleared on every call so a previous master's ability name and level don't stay on
			// screen.
			_programStats.Reset();
			if (_labelAvailable != null)
			    _labelAvailable.Text = TextManager.Singleton.ParseAndFormat("TRAINING_TRAINS_AVAILABLE", _heroData.ups);
			if (_selectedMasterId < 0)
			{
				_setNeutralState();
				return;
			}

			_setMasterState();

			bool anyoneReady = false;

			// With no ups left, no action buttons show and the Level tab appears, before the
			// program is even checked.
			if(_heroData != null && _heroData.ups <= 0)
			{
				_buttonsStates.Switch(ButtonCountTags.None.ToString());
				_tabsStates.Switch(TabStateTags.Level.ToString());
				return;
			}

            MasterData master = GameData.getMaster(_selectedMasterId);
			
            if (master != null && master.program != null)
            {
                _tabsStates.Switch(TabStateTags.Graphics.ToString());
                anyoneReady = true;
                // While AnimateAbilities is running it drives the program widget, so a redraw here
                // would jump ahead to the final view.
                if (!IsAnimating)
                {
                    _programStats.SetProgram(master.program, true);
                    _programStats.ShowFinished();
                }
            }
            else
            {
                _tabsStates.Switch(TabStateTags.Questions.ToString());
            }

			// прокачка
			if (GameData.currentMasterID == _selectedMasterId || GameData.currentMasterID < 0)
            {
                if (anyoneReady)
                {
                    _buttonsStates.Switch(ButtonCountTags.Two.ToString());
                    // The change button shows only for a positive current master id. With no
                    // master (or id 0) it is hidden.
                    if(GameData.currentMasterID > 0)
                    {
                        _changeProgramButton.Visible = true;
                        _changeProgramButton.Text = TextManager.Singleton.ParseAndFormat("TRAINING_CHANGE_PROGRAM", "<font=tahoma_bold_14_border_smooth>" + RefreshCost + "</font>") 
                        + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM);
                    }
                    else
                    {
                        _changeProgramButton.Visible = false;
                    }
                }
                else //позорным образом бесплатно стартуем
                {
                    _buttonsStates.Switch(ButtonCountTags.One.ToString());
                    _knowProgramButton.Text = TextManager.Singleton.ParseAndFormat("TRAINING_KNOW_PROGRAM_FOR_FREE");
                    _setBtnAction(_knowProgramButton, _OnGetKnowPrograms);
                }
            }
			else
			{
			    //смена тренера
			    _buttonsStates.Switch(ButtonCountTags.One.ToString());
				
			    // The selected master is another one: a ready program offers switching for
			    // ChangeCost, and otherwise looking for LookCost.
			    if(anyoneReady)
				{
                    _knowProgramButton.Text = TextManager.Singleton.ParseAndFormat("TRAINING_CHANGE_MASTER", "<font=tahoma_bold_14_border_smooth>" + ChangeCost + "</font>") + " " 
                    + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM);
                    _setBtnAction(_knowProgramButton, _OnChangeProgram);
				}
				else
				{
					_knowProgramButton.Text = TextManager.Singleton.ParseAndFormat("TRAINING_KNOW_PROGRAM", "<font=tahoma_bold_14_border_smooth>" + LookCost + "</font>") + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.MEDIUM);
                    _setBtnAction(_knowProgramButton, _OnGetKnowPrograms);
				}
			}
		}

		/// <summary>
		/// Tag is "trainer" + id + "_on" or "_off", for example master 3 gives "trainer3_on". For
		/// another master, label_talk text comes from TRAINING_OFFENSE_ plus the current master id.
		/// The private-master note is added only on an exact id match, so with no current master
		/// the title shows just the name.
		/// </summary>
		private void _setMasterState()
		{
		    MasterData master = GameData.getMaster(_selectedMasterId);
		    string tag;
			// если свой мастер - подсветить кнопку
			if (GameData.currentMasterID == _selectedMasterId || GameData.currentMasterID < 0)
			{
                tag = "trainer" + _selectedMasterId + "_on";
                _mastersStates.Switch(tag);
			}
			else
			{
                tag = "trainer" + _selectedMasterId + "_off";
                _mastersStates.Switch(tag);
                // WidgetFindHelper searches direct children only, first by tag, then by name.
                TextWidget talk = WidgetFindHelper.findTagNameChild(tag, "label_talk", _mastersStates) as TextWidget;
                if (talk != null)
					talk.Text = TextManager.Singleton.ParseAndFormat("TRAINING_OFFENSE_" + GameData.currentMasterID);
            }
		    TextWidget basetitle = WidgetFindHelper.findTagNameChild(tag, "label_title", _mastersStates) as TextWidget;	    
			if(basetitle != null)
			{
                if (GameData.currentMasterID == _selectedMasterId)
                {   
                    basetitle.Text = TextManager.Singleton.ParseAndFormat(master.name) + " <font=tahoma_regular_12_smooth>" + TextManager.Singleton.ParseAndFormat("TRAINING_PRIVATE_MASTER") + "</font>";
                }
                else
                {
                    basetitle.Text = TextManager.Singleton.ParseAndFormat(master.name);
                }
			}
		}

		/// <summary>
		/// Used while _selectedMasterId is negative: no portrait, Start tab, no buttons.
		/// </summary>
		private void _setNeutralState()
		{
			_mastersStates.Switch("None");
			_tabsStates.Switch(TabStateTags.Start.ToString());
            _buttonsStates.Switch(ButtonCountTags.None.ToString());
		}

		/// <summary>
		/// Shown only when SetTryCount has allowed rollback and the hero reports being ready for a
		/// stats reset. Called from both OnUpdateData and SetTryCount.
		/// </summary>
		private void _updateRollback()
		{
			if (_retryWidget != null && _heroData != null)
				_retryWidget.Visible = _canRollback ? _heroData.isReadyForResetStats() : false;
		}

		/// <summary>
		/// Each tab's Tag is compared, case-sensitively, with currentMasterID cast to a MastersTags
		/// name, for example 2 gives "Master2". On the matching tab only the my_master_icon child
		/// is made visible and the other children stay as they were. On every other tab all
		/// children are hidden. With changeTab set, the matching tab is also pressed.
		/// </summary>
		private void _updateButtons(bool changeTab)
		{
			foreach (ButtonWidget btn in _tabButtons.Buttons)
			{
				foreach (Widget w in btn.ChildList)
				{
					if (btn.Tag == ((MastersTags)GameData.currentMasterID).ToString())
					{
						if (w.Name == _PRIVATE_MASTER_WIDGET_NAME)
						{
							w.Visible = true;
							if (changeTab)
								_tabButtons.PressedButtonTag = btn.Tag;
						}
					}
					else
					{
						w.Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// Does not call UpdateFormState itself.
		/// </summary>
		public void SelectMaster(int mId)
		{
		    var master = GameData.getMaster(mId);
			if (master != null)
			{
				_selectedMasterId = master.id;
				// Presses the master tab by master tag name, Master1..Master3.
				_tabButtons.PressedButtonTag = ((MastersTags)master.id).ToString();
			}
		}

        /// <summary>
        /// Only abilities already cached by _initAbils are updated, and unknown ids are ignored.
        /// notify is called only when a next ability is given.
        /// </summary>
        public void ParseAbilityHints(int abilId, Dictionary<string, proto.protobuf.util.ObjectValue> hints, Ability nextAbility)
		{
		    Ability abil = null;
            bool res = _abilities.TryGetValue(abilId, out abil);

			if (res && abil != null)
			{
				abil.setAbilityHints(hints);
				if(nextAbility != null)
				{
				    abil.nextAbility = nextAbility;
				    abil.notify();
				}
			}
		}

		/// <summary>
		/// The bars are set at once, but the ability name and level are filled only when the flying
		/// copy lands. The sweep gets Count*2 + target steps, so it goes around the row twice and
		/// stops on the target. For example, 5 slots and target 3 give 13 steps, and 13 % 5 = 3.
		/// </summary>
		public void AnimateAbilities()
		{
		    MasterData master = GameData.getMaster(_selectedMasterId);
		    if (master == null || master.program == null)
		    {
		        return;
		    }
            WaitForm.show(WAIT_PARAM);
            WaitForm.EnableClock(false);
            _programStats.SetProgram(master.program, true);
			_programStats.SetProgramValues();
		    int ablTargetInd = -1;
		    // Finds the slot showing the program's ability. If none shows it, no animation runs
		    // and the wait overlay is closed at once.
		    for (int i = 0; i < _abilsOrdered.Count; ++i)
		    {
				if (_abilsOrdered[i].getData() is Ability)
				{
					var abil = _abilsOrdered[i].getData() as Ability;
					if (abil != null && abil.protoId == master.program.protoId)
					{
						ablTargetInd = i;
						break;
					}
				}
		    }
		    if (ablTargetInd >= 0)
		    {
		        var animData = new AnimData();
		        // Raised when the last step's tail finishes on the target slot. The slot is raised
		        // and enabled, its star effect starts, and when that ends the flight begins. The
		        // toggle loop sound is also swapped for the stop sound.
		        animData.animationComplete += (AbilitySlotWidget w) => 
		            {
		                w.BringToTop();
		                w.SlotEnabled = true;
		                w.startStarEffect(_startFlyingEffect);
		                SoundManager.StopSound("ability_toggle");
		                SoundManager.PlaySoundCoroutine("ability_stop");
		            };
		        animData.StartAnimation(_abilsOrdered, _abilsOrdered.Count*2 + ablTargetInd);
		    }
		    else
		    {
		        WaitForm.hide(WAIT_PARAM);
		        WaitForm.EnableClock(true);
		        IsAnimating = false;
		    }
		}

		/// <summary>
		/// The slot was force-enabled for the highlight, so it is disabled again if the hero's
		/// level is below 1. The carrier's Position moves by the screen offset so its screen
		/// position equals the slot's before it flies to the program widget's slot.
		/// </summary>
		private void _startFlyingEffect(AbilitySlotWidget w)
		{
            if((w.getData() as Ability).lvl < 1)
            {
                w.SlotEnabled = false;          
            }
		    _flyAbil.setData(w.getData());
		    _flyWidget.UpdateView(true);
			_flyWidget.Position += w.ScreenPos - _flyWidget.ScreenPos;
			_flyWidget.Visible = true;
			_flyWidget.FlyTo(_programStats.GetAbilityPosition());
		}

		/// <summary>
		/// On landing the carrier hides, and the program widget redraws its ability and runs a star
		/// effect, whose end raises animComplete.
		/// </summary>
		private void _flightComplete(FlyingWidget w)
		{
			w.Visible = false;
			_programStats.AnimateAbility("ability_fly_end");
		}

        /// <summary>
        /// Stores the rollback price and permission and updates the retry widget at once.
        /// </summary>
        public void SetTryCount(int price, bool canRollback)
        {
            _rollbackPrice = price;
            _canRollback = canRollback;
            _updateRollback();
        }

		/// <summary>
		/// Allows a single instance: it throws InvalidOperationException while a TrainingForm is
		/// already open.
		/// </summary>
		public static TrainingForm Spawn()
        {
            var f = Get();
            if (f != null)
            {
                throw new InvalidOperationException();
            }
            f = Spawn<TrainingForm>();
            return f;
        }

		public static TrainingForm Get()
		{
			return Form.Query(form => form is TrainingForm) as TrainingForm;
		}

        /// <summary>
        /// The restore action spawns a new form, so it works only when no TrainingForm is open,
        /// because otherwise Spawn throws.
        /// </summary>
        protected override History.RestoreAction Store()
        {
            return new History.RestoreAction(() => 
                {
                    TrainingForm.Spawn();
                    return true;
                });
        }

        /// <summary>
        /// Tween target with a single value, _progress, running linearly from 0 to 1 over 1.5 s.
        /// Each frame maps it to step round(progress * iterations), and the step modulo the slot
        /// count picks the slot.
        /// </summary>
        private class AnimData
        {
            private int _iterCount;
            private int _curSlotInd;
            private float _progress;
            private List<AbilitySlotWidget> _slots;
            private AbilitySlotWidget _lastSlot;
            private int _prevSlotInd = -1;

            public event Action<AbilitySlotWidget> animationComplete;

            public AnimData()
            {
                Register();
            }

            /// <summary>
            /// A static flag makes the accessor register only once, on the first construction.
            /// </summary>
            private static bool _registered = false;
            public static void Register()
            {
                if (!_registered)
                {
                    _registered = true;
                    Tween.RegisterAccessor(typeof(TrainingForm.AnimData), new AnimData.TweenAccessor());
                }
            }
            
            /// <summary>
            /// Fires animationComplete only for the slot the latest step landed on, then drops all
            /// subscribers so later tails on that slot don't fire it again.
            /// </summary>
            private void _tailOnComplete(AbilitySlotWidget w)
            {
                if (w == _lastSlot && animationComplete != null)
                {
                    animationComplete(_lastSlot);
                    animationComplete = null;
                }
            }
            
            private void _StartAnimation()
            {
                // Tween type 0 here matches the only code the accessor handles.
                var tw = Tween.To(this, 0, 1.5f).Target(1).Ease(TweenEquations.easeNone);
				tw.Start(TweenManagerAccessor.Manager());
            }
            
            private void _StopAnimation()
            {
                TweenManagerAccessor.Manager().KillTarget(this);
            }
            
            /// <summary>
            /// Resets all step state before starting. The looping ability_toggle sound started here
            /// is stopped by the completion handler in AnimateAbilities.
            /// </summary>
            public void StartAnimation(List<AbilitySlotWidget> abils, int iters)
            {
                _slots = abils;
                _progress = 0;
                _prevSlotInd = -1;
                _curSlotInd = 0;
                _iterCount = iters;
                _StartAnimation();
                SoundManager.PlaySoundCoroutine("ability_toggle", true);
            }

			public sealed class TweenAccessor : TweenAccessor<AnimData>
			{
                /// <summary>
                /// Only tween type 0 exists, and it reports one value.
                /// </summary>
                public override int GetValues(AnimData target, int tweenTarget, float[] returnValues) 
				{

					if (tweenTarget == 0)
					{
						returnValues[0] = target._progress;
						return 1;
					}

					return 0;
				}

				public override void SetValues(AnimData target, int valueCode, float[] newValues) 
				{
                    if (valueCode == 0)
                    {
                        target._progress = newValues[0];
                        // For example, with 13 iterations and progress 0.5, Math.Round(6.5) gives
                        // 6 (round half to even), which is slot 1 of 5. The loop starts a tail for
                        // every step passed since the last frame, so a slow frame does not skip
                        // slots. Progress 1 gives step 13.
                        int fullyTrained = (int)Math.Round(target._progress * target._iterCount);
                        target._curSlotInd = fullyTrained;
                        target._lastSlot = target._slots[target._curSlotInd % target._slots.Count];
                        for (int i = target._prevSlotInd + 1; i <= target._curSlotInd; ++i)
                        {
                            target._slots[i % target._slots.Count].startTailEffect(target._tailOnComplete);
                        }
                        target._prevSlotInd = target._curSlotInd;
                    }
				}
			}
        }

        /// <summary>
        /// Each lookup returns the first direct child that matches, or null.
        /// </summary>
        public class WidgetFindHelper
        {
            public static Widget findTagNameChild(string tag, string name, Widget w)
            {
                return findNameChild(name, findTagChild(tag, w));
            }

            public static Widget findNameChild(string name, Widget w)
            {
                foreach (Widget child in w.ChildList)
                {
                    if (child.Name == name)
                    {
                        return child;
                    }
                }
                return null;
            }

            public static Widget findTagChild(string tag, Widget w)
            {
                foreach (Widget child in w.ChildList)
                {
                    if (child.Tag == tag)
                    {
                        return child;
                    }
                }
                return null;
            }
        }
    }
}
