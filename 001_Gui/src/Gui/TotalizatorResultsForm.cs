/*
 * Shows the outcome of one totalizator round: _Init fills the round's title, jackpot winners,
 * event icons and participant list from a ToteData, and Spawn reuses an open form or creates one
 * before calling it. Selecting a row in the participant stack sets the participant field and goes
 * through _selectParticipant and _selectStage, which redraw that hero's stake and event icons and
 * the five-button stage strip. The stage, arrow and fight buttons share _buttonHandler. Hero data
 * arrives later through GameData.getHero callbacks, which check the widget's age before touching
 * anything. The classes below supply the participant rows and their scrolling list, which cache
 * and later destroy portrait snapshots, and the jackpot winner slots.
 */
using Logic;
using UnityEngine;
using System.Collections.Generic;
using Logic.ProtocolModels;

namespace Gui
{
    public class TotalizatorResultsForm : MainForm
    {
        [BindWidgetAttribute("members_place")]
        private Widget _membersPlace;
        [BindWidgetAttribute("jackpot")]
        private TextWidget _jackpot;
        [BindWidgetAttribute("text_stakes")]
        private TextWidget _stakes;
        [BindWidgetAttribute("text_reward")]
        private TextWidget _reward;
        [BindWidgetAttribute("stakes_win")]
        private TextWidget _stakesWin;
        [BindWidgetAttribute("hero_nickname")]
        private TextWidget _heroNickname;
        [BindWidgetAttribute("hero_nickname_left")]
        private TextWidget _heroNicknameLeft;
        [BindWidgetAttribute("hero_nickname_right")]
        private TextWidget _heroNicknameRight;
        [BindWidgetAttribute("events_stack")]
        private StackWidget eventsStack;
        [BindWidgetAttribute("winners_stack")]
        private StackWidget winnersStack;
        [BindWidgetAttribute("stakes_slots")]
        private GridWidget _stakesSlots;
        [BindWidgetAttribute("events_slots")]
        private GridWidget _eventsSlots;
        [BindWidgetAttribute("button_left")]
        private ButtonWidget _btnLeft;
        [BindWidgetAttribute("button_right")]
        private ButtonWidget _btnRight;
        [BindWidgetAttribute("button_stage_1")]
        private ButtonWidget _btnStage_1;
        [BindWidgetAttribute("button_stage_2")]
        private ButtonWidget _btnStage_2;
        [BindWidgetAttribute("button_stage_3")]
        private ButtonWidget _btnStage_3;
        [BindWidgetAttribute("button_stage_4")]
        private ButtonWidget _btnStage_4;
        [BindWidgetAttribute("button_stage_5")]
        private ButtonWidget _btnStage_5;
        [BindWidgetAttribute("button_play")]
        private ButtonWidget _btnFight;
        [BindWidgetAttribute("hero")]
        private HeroWidget _heroAnim;
        [BindWidgetAttribute("portrait_hero")]
        private HeroPortraitToteBigWidget _portraitHero;
        [BindWidgetAttribute("portrait_left")]
        private HeroPortraitToteWidget _portraitLeft;
        [BindWidgetAttribute("portrait_right")]
        private HeroPortraitToteWidget _portraitRight;
        [BindWidgetAttribute("switch_fight_res")]
        private SwitchWidget _switchFightRes;
        [BindWidgetAttribute("switch_heroes")]
        private SwitchWidget _switchHeroes;
        [BindWidgetAttribute("loss_bg")]
        private ImageWidget _lossBg;
        [BindWidgetAttribute("participants_stack")]
        private ParticipantsScrollableStackWidget _participantsStack;
        [BindWidgetAttribute("participants_area")]
        private ScrollAreaWidget _participantsArea;
        [BindWidgetAttribute("participants_scroll")]
        private ScrollBarWidget _participantsScroll;
        [BindWidgetAttribute("curency")]
        private SwitchWidget _curencySwitch;
        [BindWidgetAttribute("button_prev")]
        private ButtonWidget _prev;
        [BindWidgetAttribute("button_next")]
        private ButtonWidget _next;
        [BindWidgetAttribute("totalizator_name")]
        private TextWidget _name;

        /// <summary>
        /// Round being shown. _Init sets it, and stage selection, the prev/next buttons and the
        /// history restore action read it.
        /// </summary>
        private ToteData _tote;
        /// <summary>
        /// Index into participant.battles of the battle on display. Only _selectStage changes it,
        /// and only after its range check passes.
        /// </summary>
        private int _selectedStage;
        /// <summary>
        /// Battle index shown on the first stage button. The five buttons cover this index through
        /// this index plus four, and only the left and right arrows move it.
        /// </summary>
        private int _startVisualStageIndex;
        /// <summary>
        /// _updateStageButtons gives won battles the first texture and lost battles the second.
        /// </summary>
        private readonly string BUTTON_WIN_TEXTURE_ID = "textures/totalizator/finish/button_stage";
        private readonly string BUTTON_LOSE_TEXTURE_ID = "textures/totalizator/finish/button_stage_red";

        /// <summary>
        /// Participant whose battles are on display. It is null until a row is selected and is not
        /// cleared when the row is unselected, so the restore action can still reopen it.
        /// </summary>
        private ToteParticipantProtocolModel participant;
        
        private GroupOfHeroesHelper _groupOfHeroesHelper;

        /// <summary>
        /// Stage buttons in display order. Position i in this list stands for battle
        /// _startVisualStageIndex + i.
        /// </summary>
        List<ButtonWidget> _stageButtons = new List<ButtonWidget>();

        public TotalizatorResultsForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("totalizator/totalizatorresultsform");
        }

        protected override void _OnConstructed()
        {
            // The helper draws into members_place. _Init hands it the hero ids in finishing order,
            // and _OnDestroying disposes it.
            _groupOfHeroesHelper = new GroupOfHeroesHelper(_membersPlace);
            
            base._OnConstructed();

            _btnLeft.pressed     += _buttonHandler;
            _btnRight.pressed    += _buttonHandler;
            _btnFight.pressed    += _buttonHandler;

            // The arrows stay disabled until _updateStageButtons runs for a selected participant.
            _btnLeft.SetState(ButtonWidget.State.Disabled);
            _btnRight.SetState(ButtonWidget.State.Disabled);

            // The labels stay blank until a participant's battles give them numbers.
            _btnStage_1.Text = string.Empty;
            _btnStage_2.Text = string.Empty;
            _btnStage_3.Text = string.Empty;
            _btnStage_4.Text = string.Empty;
            _btnStage_5.Text = string.Empty;

            _btnStage_1.pressed += _buttonHandler;
            _btnStage_2.pressed += _buttonHandler;
            _btnStage_3.pressed += _buttonHandler;
            _btnStage_4.pressed += _buttonHandler;
            _btnStage_5.pressed += _buttonHandler;

            _stageButtons.Add(_btnStage_1);
            _stageButtons.Add(_btnStage_2);
            _stageButtons.Add(_btnStage_3);
            _stageButtons.Add(_btnStage_4);
            _stageButtons.Add(_btnStage_5);

            _participantsStack.SetArea(_participantsArea);
            _participantsStack.SetScroll(_participantsScroll);
            _participantsStack.selected += _participantsStackSelected;

            // Next and previous load a neighbouring round through ToteHandler, using the indices
            // in ni and pi.
            _next.pressed += _ButtonNextPress;
            _prev.pressed += _ButtonPrevPress;
        }

        private void _Init(ToteData tote)
        {
            _tote = tote;

            // The round's bt value is multiplied by 1000 before UnixTimeToDateTime, converted to
            // local time and formatted into the localized title.
            _name.Text = Common.TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_NAME", Common.TextHelper.formatDate(LogicSession.UnixTimeToDateTime(_tote.bt * 1000d).ToLocalTime()));

            // Sorts the round's own participant list in place by ascending place, so the member
            // ids and list rows below follow finishing order.
            _tote.pc.Sort((ToteParticipantProtocolModel item1, ToteParticipantProtocolModel item2) =>
            {
                return item1.place.CompareTo(item2.place);
            });

            List<int> ids = new List<int>();
            List<ParticipantItemData> items = new List<ParticipantItemData>();
            // The loop variable is a local that shadows the participant field. The field is not
            // changed here.
            foreach (var participant in _tote.pc)
            {
                ids.Add(participant.heroId);
                items.Add(
                    new ParticipantItemData(
                        participant
                    )
                );
            }

            _groupOfHeroesHelper.SetMembers(ids);

            _jackpot.Text = _tote.jp + GameRender.GetCurrencyIcon(_tote.getCurrencyType());
            _stakes.Text = _tote.sm + GameRender.GetCurrencyIcon(_tote.getCurrencyType());
            // With no reward record, the reward text is a literal zero followed by the currency
            // icon.
            _reward.Text = (_tote.reward == null) ? "0" + GameRender.GetCurrencyIcon(_tote.getCurrencyType()) : _tote.reward.stakesReward + GameRender.GetCurrencyIcon(_tote.getCurrencyType());

            // eventsStakes gathers a bit for each event on which a stake came true. The two
            // counters feed the won-of-total stakes text further down.
            long eventsStakes = 0;
            int heroSuccessStakesCount = 0;
            int heroStakesCount = 0;
            if (_tote.stk != null)
            {
                heroStakesCount = _tote.stk.Count;
                foreach (var stake in _tote.stk)
                {
                    // A stake counts as won when the participant with the stake's hero id has bit
                    // eventId set in commonHeroEvents. Example: eventId 3 gives mask 8,
                    // commonHeroEvents 12 contains it, so the count rises and bit 3 joins
                    // eventsStakes. A stake on a hero missing from pc still adds to the total.
                    long eventValue = 1 << stake.eventId;
                    ToteParticipantProtocolModel heroParticipant = _tote.pc.Find(member => member.heroId == stake.heroId);
                    if (heroParticipant != null && ((heroParticipant.commonHeroEvents & eventValue) != 0))
                    {
                        eventsStakes |= eventValue;
                        heroSuccessStakesCount++;
                    }
                }
            }

            // Old icons are removed first because Spawn can run _Init again on a form that is
            // already open.
            eventsStack.DestroyChilds();

            // Walks the set bits of fe from bit 0 upward, clearing each tested bit, so the loop
            // ends after the highest set bit. Example: fe 10 (binary 1010) spawns icons for events
            // 1 and 3 and stops after eventId 3.
            sbyte eventId = 0;
            long tempEvents = _tote.fe;
            while (tempEvents != 0)
            {
                long eventValue = (1 << eventId);
                if ((tempEvents & eventValue) != 0)
                {
                    TotalizatorEventIconWidget eventWidget = eventsStack.SpawnChild<TotalizatorEventIconWidget>();

                    // The reward is the eventRewards entry with this event id. It stays 0 when
                    // there is no reward record or no matching entry. The last init argument is
                    // true when no won stake covers the event.
                    int reward = 0;
                    if (_tote.reward != null && _tote.reward.eventRewards != null)
                    {
                        var eventReward = _tote.reward.eventRewards.Find(r => r.eventId == eventId);
                        if (eventReward != null)
                        {
                            reward = eventReward.reward;
                        }
                    }

                    eventWidget.init(eventId, 0, reward, _tote.getCurrencyType(), (eventsStakes & eventValue) == 0);
                }

                tempEvents &= ~eventValue;
                ++eventId;
            }

            _curencySwitch.Switch(_tote.getCurrencyType().ToString());
            _portraitHero.setPortraitData(GameData.hero, GameData.hero.lvl, true);
            _portraitHero.setHeroData(GameData.hero);

            // Shows won stakes against all the stakes counted in the loop above.
            _stakesWin.Text = Common.TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_STAKES_WIN", heroSuccessStakesCount, heroStakesCount);

            // SetItems destroys the snapshots cached on the previous rows before it binds the new
            // ones.
            _participantsStack.SetItems(items);

            winnersStack.DestroyChilds();
            // Always shows five jackpot slots. With more than five winners, five consecutive
            // entries are shown, starting at an offset from GameUtils.Utils.rand. winnersCount
            // becomes the end of that run, so the padding loop adds nothing. Example: 8 winners
            // and offset 2 show entries 2 to 6 and set winnersCount to 7.
            var winners = _tote.jm;
            int winnersCount = (winners == null) ? 0 : winners.Count;
            if (winnersCount > 0)
            {
                int offset = 0;
                if (winnersCount > 5)
                {
                    offset = GameUtils.Utils.rand(winnersCount - 5);
                    winnersCount = offset + 5;
                }
                for (int i = offset; i < winnersCount; i++)
                {
                    var winner = winnersStack.SpawnChild<JackpotWinnerWidget>();
                    winner.Init(winners[i]);
                }
            }
            // With five or fewer winners, the remaining slots get hero id 0, which
            // JackpotWinnerWidget draws as an empty slot. Three winners leave two empty slots.
            for (int i = winnersCount; i < 5; i++)
            {
                var winner = winnersStack.SpawnChild<JackpotWinnerWidget>();
                winner.Init(0);
            }

            // Each arrow is enabled only for a positive index. The same index is then passed to
            // ToteHandler.showTote.
            _next.SetState(_tote.ni > 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            _prev.SetState(_tote.pi > 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
        }

        protected override void _OnDestroying()
        {
            if(_groupOfHeroesHelper != null)
            {
                _groupOfHeroesHelper.Dispose();
            }

            base._OnDestroying();
        }

        public static TotalizatorResultsForm Instance()
        {
            // Returns the open instance of this form, or null when none matches.
            return Query(form => form is TotalizatorResultsForm) as TotalizatorResultsForm;
        }

        public static TotalizatorResultsForm Spawn(ToteData tote)
        {
            // An open form is reused and initialised again rather than stacked, so _Init has to
            // clear everything it fills.
            TotalizatorResultsForm form = Instance();
            if(form == null)
            {
                form = Spawn<TotalizatorResultsForm>();
            }
            
            form._Init(tote);

            return form;
        }

        protected override History.RestoreAction Store()
        {
            // When the start form is not open, history gets an action that respawns this form with
            // the same round. It then reselects the participant and stage, read from this instance
            // when the action runs. Otherwise the base handling applies.
            TotalizatorStartForm startForm = TotalizatorStartForm.Instance();
            if (startForm == null)
            {
                return new History.RestoreAction(() =>
                {
                    TotalizatorResultsForm form = TotalizatorResultsForm.Spawn(this._tote);
                    if (participant != null)
                    {
                        form._selectParticipant(participant, _selectedStage);
                    }
                    return true;
                });
            }
            return base.Store();
        }

        private void _participantsStackSelected(ParticipantItemData data)
        {
            if (data != null)
            {
                // Selecting a participant opens their last battle stage. If a participant has no
                // battles, the index is -1, which _selectStage ignores.
                _selectParticipant(data.participant, data.participant.battles.Count - 1);
            }
            else
            {
                // A null selection means the row was unselected, so the panel switches back to the
                // group view.
                _switchHeroes.Switch("heroes");
            }
        }

        private void _selectParticipant(ToteParticipantProtocolModel pc, int stage)
        {
            participant = pc;
            
            // The hero view rect is the bounding box of the hero's anims child, inflated by (0,
            // 50) and then offset by (-20, -40).
            Geom2d.Rect visibleRect = _heroAnim.HeroObject.GetChildBBox("anims");
            visibleRect.Inflate(0, 50);
            visibleRect.Offset(-20, -40);
            _heroAnim.ViewRect = visibleRect;

            // The stage is drawn before the hero data arrives. PlayerLookHandler fills the model
            // and the left portrait later.
            _selectStage(stage);
            GameData.getHero(pc.heroId, PlayerLookHandler);
            _switchHeroes.Switch("hero");
        }

        private void _updateStageButtons(List<ToteBattleProtocolModel> battles)
        {
            // Example: with 7 battles and the window at 0, the buttons show 1 to 5 and only the
            // right arrow is enabled. At 2 they show 3 to 7 and only the left arrow is enabled.
            _btnLeft.SetState(_startVisualStageIndex > 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            _btnRight.SetState(_startVisualStageIndex + 5 < battles.Count ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

            for (int i = 0; i < _stageButtons.Count; ++i)
            {
                int battleIndex = _startVisualStageIndex + i;
                ButtonWidget button = _stageButtons[i];

                // Buttons past the last battle are disabled and blank. With 3 battles, buttons 4
                // and 5 are empty.
                if (battleIndex > battles.Count - 1)
                {
                    button.SetState(ButtonWidget.State.Disabled);
                    button.Text = string.Empty;
                }
                else
                {
                    ToteBattleProtocolModel battle = battles[battleIndex];
                    // Only the button for _selectedStage is drawn pressed. The others are reset to
                    // normal, which undoes the previous pressed button.
                    if (battleIndex == _selectedStage)
                    {
                        button.SetState(ButtonWidget.State.Pressed, true);
                    }
                    else
                    {
                        button.SetState(ButtonWidget.State.Normal);
                    }
                    button.ImageId = battle.winner ? BUTTON_WIN_TEXTURE_ID : BUTTON_LOSE_TEXTURE_ID;
                    button.ImageRows = 3;
                    // Labels are 1-based battle numbers, so battle index 0 reads "1".
                    button.Text = (battleIndex + 1).ToString();
                }
            }
        }

        private void _buttonHandler(ButtonWidget button)
        {
            // The arrows shift the window by one battle and redraw the strip. They are enabled
            // only by _updateStageButtons, which runs only after a participant is set.
            if (button == _btnLeft)
            {
                --_startVisualStageIndex;
                _updateStageButtons(participant.battles);
            }
            else if(button == _btnRight)
            {
                ++_startVisualStageIndex;
                _updateStageButtons(participant.battles);
            }
            else if (button == _btnStage_1)
            {
                // Each stage button selects the battle at its position in the window. _selectStage
                // ignores a pick past the end.
                _selectStage(_startVisualStageIndex);
            }
            else if (button == _btnStage_2)
            {
                _selectStage(_startVisualStageIndex + 1);
            }
            else if (button == _btnStage_3)
            {
                _selectStage(_startVisualStageIndex + 2);
            }
            else if (button == _btnStage_4)
            {
                _selectStage(_startVisualStageIndex + 3);
            }
            else if (button == _btnStage_5)
            {
                _selectStage(_startVisualStageIndex + 4);
            }
            else if (button == _btnFight)
            {
                // Asks the server for the selected battle by its id.
                BattleHandler.getBattleFromServer(participant.battles[_selectedStage].battleId);
            }
        }

        private void _selectStage(int index)
        {
            // Negative indices and indices at or past the battle count are ignored, so pressing a
            // blank stage button changes nothing.
            if(participant == null || participant.battles == null || index < 0 || index >= participant.battles.Count)
            {
                return;
            }
            _selectedStage = index;
            ToteBattleProtocolModel battle = participant.battles[_selectedStage];

            // The loss background and the win/lose switch both follow the shown battle's winner
            // flag. The opponent's data is requested for the right portrait.
            _lossBg.Visible = !battle.winner;
            _switchFightRes.Switch(battle.winner ? "win" : "lose");
            GameData.getHero(battle.opponentId, HeroPortraitHandler);

            // er holds the shown battle's events. For the participant's last battle,
            // participant.toteEvents is also merged in.
            long er = battle.events;
            if(_selectedStage == participant.battles.Count - 1)
            {
                er |= participant.toteEvents;
            }

            // One stake icon is spawned for each stake on this participant's hero, with value
            // stake.value times the round's mns. The flag is true when the stake's event bit is
            // not in er.
            _stakesSlots.DestroyChilds();
            
            if(_tote.stk != null)
            {
                foreach (var stake in _tote.stk)
                {
                    if (participant.heroId == stake.heroId)
                    {
                        long em = (1 << stake.eventId);
                        
                        var stakeWidget = _stakesSlots.SpawnChild<TotalizatorEventIconWidget>();
                        stakeWidget.init(stake.eventId, stake.value * _tote.mns, 0, _tote.getCurrencyType(), (em & er) == 0);  
                        stakeWidget.Size = new Geom2d.Size(102f, 102f);                      
                    }
                }
            }
                
            _eventsSlots.DestroyChilds();
            
            // Uses the same bit walk as _Init: one 102-by-102 event icon for each set bit of er,
            // from lowest to highest.
            sbyte eventId = 0;
            while (er != 0)
            {
                long eventValue = (1 << eventId);
                if ((er & eventValue) != 0)
                {
                    var eventWidget = _eventsSlots.SpawnChild<TotalizatorEventIconWidget>();
                    eventWidget.init(eventId, false);
                    eventWidget.Size = new Geom2d.Size(102f, 102f);
                }

                er &= ~eventValue;
                ++eventId;
            }

            // The strip is redrawn last so the pressed button matches the new _selectedStage. The
            // window is not moved, so the selected battle may lie outside it.
            _updateStageButtons(participant.battles);
        }

        private bool PlayerLookHandler(Logic.Event e)
        {
            // The callback can arrive after the form is gone. In that case it does nothing.
            if (GetAge() == Widget.Age.Destroyed)
            {
                return true;
            }
            var data = e.owner as HeroData;
            Units.UnitCustomizer customizer = GameRender.customizer;
            // GameRender.customizer is shared, so it is reset before unpacking this hero. The unit
            // data is then copied onto the hero widget, and the weapon is set to "t10".
            customizer.reset();
            customizer.unpackUnit(data);
            _heroAnim.unitData = customizer.unitData;
            _heroAnim.updateUnitData(true);
            _heroAnim.HeroObject.playEyesAnim();
            _heroAnim.HeroObject.Weapon = "t10";
            _heroAnim.Visible = true;
            _heroNickname.Text = data.name;
            _heroNicknameLeft.Text = data.name;
            _portraitLeft.setPortraitData(data, data.lvl, false);
            _portraitLeft.setHeroData(data);
            return true;
        }

        /// <summary>
        /// Fills the right portrait and nickname with the opponent of the selected battle. It
        /// returns early if the form was destroyed first.
        /// </summary>
        private bool HeroPortraitHandler(Logic.Event e)
        {
            if (GetAge() == Widget.Age.Destroyed)
            {
                return true;
            }
            var data = e.owner as HeroData;
            _portraitRight.setPortraitData(data, data.lvl, true);
            _portraitRight.setHeroData(data);
            _heroNicknameRight.Text = data.name;
            return true;
        }

        protected void _ButtonNextPress(ButtonWidget actionButton)
        {
            ToteHandler.showTote(_tote.ni, false);
        }

        protected void _ButtonPrevPress(ButtonWidget actionButton)
        {
            ToteHandler.showTote(_tote.pi, false);
        }
    }

    /// <summary>
    /// Data for one participant row. snapshot, level and name stay empty until the row first draws
    /// the portrait. From then on they are reused whenever a row is bound to this item again.
    /// </summary>
    public class ParticipantItemData : ScrollableItemData
    {
        public ToteParticipantProtocolModel participant;
        public GeometrySnapshot snapshot;
        public int level;
        public string name;

        public ParticipantItemData(ToteParticipantProtocolModel participant)
        {
            this.participant = participant;
        }
    }

    [TypeName("jackpot_winner")]
    public class JackpotWinnerWidget : Widget
    {
        [BindWidgetAttribute("hero_portrait")]
        private HeroPortraitTotalizatorWidget _heroPortrait;
        [BindWidgetAttribute("player_bg")]
        private ImageWidget _imageBack;

        public JackpotWinnerWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("JackpotWinnerWidget");
        }

        protected override void _OnDestroy()
        {
            if (_heroPortrait != null)
            {
                _heroPortrait.clear();
            }
            base._OnDestroy();
        }

        /// <summary>
        /// Hero id 0 marks an empty slot. A real winner gets background frame 0 and a portrait. An
        /// empty slot hides the portrait and gets frame 1 or 2 at random, because Random.Range(0,
        /// 100) yields 0 to 99 and its parity picks the frame.
        /// </summary>
        public void Init(int heroId)
        {
            if (heroId != 0)
            {
                _imageBack.ImageFrame = 0;
                _heroPortrait.showHeroPortrait(heroId);
            }
            else
            {
                _imageBack.ImageFrame = (1 + (uint)(Random.Range(0, 100) % 2));
                _heroPortrait.Visible = false;
            } 
        }
    }

    [TypeName("participant")]
    public class ParticipantWidget : ScrollableItemWidget
    {
        [BindWidgetAttribute("button_player")]
        private ImageWidget _imageBack;
        [BindWidgetAttribute("hero_portrait")]
        private HeroPortraitTotalizatorWidget _heroPortrait;
        [BindWidgetAttribute("place")]
        private ImageWidget _place;
        [BindWidgetAttribute("area")]
        protected TouchAreaWidget _touchArea;

        public ParticipantWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TotalizatorParticipantWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Tapping toggles the row: an already selected row raises the unselect event,
            // otherwise the select event. The stack turns these into the form's selected callback.
            _touchArea.tapped += _touchAreaTapped;
        }

        protected override void _OnDestroy()
        {
            _clear();
            base._OnDestroy();
        }

        protected void _clear()
        {
            if(_heroPortrait != null)
            {
                _heroPortrait.clear();
            }
        }

        /// <summary>
        /// Clear and _OnDestroy both release the portrait through _clear before the base runs.
        /// </summary>
        public override void Clear()
        {
            _clear();
            base.Clear();
        }

        private void _touchAreaTapped(TouchAreaWidget area)
        {
            Audio.SoundManager.PlayRandomClickSound();

            if (_data.isSelected())
            {
                raiseUnselectEvent();
            }
            else
            {
                raiseSelectedEvent();
            }
        }

        public override void OnSelect()
        {
            // Frame 1 marks the selected row, frame 0 any other.
            _imageBack.ImageFrame = (uint)(_data != null && _data.isSelected() ? 1 : 0);
        }

        public override void Init(ScrollableItemData data, bool fullShow)
        {
            base.Init(data, fullShow);

            ParticipantItemData itemData = data as ParticipantItemData;

            if (itemData == null)
            {
                return;
            }

            _imageBack.ImageFrame = (uint)(_data != null && _data.isSelected() ? 1 : 0);
            // The place badge uses the place number as its frame. It is shown only when place is
            // below the frame count ImageCols * ImageRows, so a 2-by-2 sheet shows places 0 to 3.
            _place.Visible = itemData.participant.place < (_place.ImageCols * _place.ImageRows);
            _place.ImageFrame = (uint)itemData.participant.place;
            if (itemData.snapshot != null)
            {
                _heroPortrait.setPortraitData(itemData.snapshot, itemData.name, itemData.level);
            }
            else
            {
                // Without a cached snapshot, the row requests the hero. The callback compares the
                // row's current data with requestedItem.
                ParticipantItemData requestedItem = itemData;
                GameData.getHero(itemData.participant.heroId, e => _data != requestedItem || HeroPortraitHandler(e));
            }
        }

        private bool HeroPortraitHandler(Logic.Event e)
        {
            if (GetAge() == Widget.Age.Destroyed)
            {
                return true;
            }
            var data = e.owner as HeroData;

            // The portrait is drawn once at HeroPortraitToteWidget.portraitSize. The resulting
            // snapshot belongs to the item, and the stack destroys it later.
            Units.UnitData unitData = HeroPortraitWidgetBase.GetUnitData(data);
            GeometrySnapshot snapshot = HeroPortraitHelper.DrawHeroPortrait(HeroPortraitToteWidget.portraitSize, unitData);

            // Responses that arrive after this recycled row was bound to another item are dropped
            // before this handler runs, so the snapshot is stored on the item that requested it.
            ParticipantItemData itemData = _data as ParticipantItemData;
            if (itemData != null)
            {
                itemData.snapshot = snapshot;
                itemData.level = data.GetLevel();
                itemData.name = data.name;
            }

            _heroPortrait.setPortraitData(itemData.snapshot, itemData.name, itemData.level);

            return true;
        }
    }

    [TypeName("participants_stack")]
    public class ParticipantsScrollableStackWidget : ScrollableStackWidget<ParticipantWidget, ParticipantItemData>
    {
        public ParticipantsScrollableStackWidget()
        {
            stackOffset = 36f;
        }

        public void SetItems(List<ParticipantItemData> items)
        {
            // Snapshots of the old items are destroyed before the base replaces the item list.
            _clearItems();
            base.SetItems(items);
        }

        protected void _clearItems()
        {
            if(_items != null)
            {
                foreach(var item in _items)
                {
                    if(item.snapshot != null)
                    {
                        item.snapshot.Destroy();
                    }
                }
                // _items is nulled so a later call, such as on destroy, does not destroy the same
                // snapshots twice.
                _items = null;
            }
        }

        protected override void _OnDestroy()
        {
            // Frees the cached snapshots of the current items when the list itself is destroyed.
            _clearItems();
            base._OnDestroy();
        }
    }
}
