/*
 * Shows a battle quest dialog and drives it from server data. Init asks the server for the quest
 * view, picks a one-button or two-button layout, stores the quest data and listens for its change
 * event. UpdateData then fills the name substitutions, reward, anger bar, portraits and dialog
 * text. The static entry points append question and answer phrases to the dialog. After an answer,
 * the speaker plays a talk animation, and the data notification is deferred to OnUpdate once the
 * animation reaches its finish frame. The fight and bet buttons send queries, and setBattle
 * fetches the assigned battle after a two-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using Geom2d;
using Graphics;
using Logic;
using Units;
using UnityEngine;
using TweenEngine;
using GameEnum = Logic.GameEnum;
using GameEvent = Logic.GameEvent;
using Event = Logic.Event;
using Animations;
using Logic.ProtocolModels;

namespace Gui {
    /// <summary>
    /// The quest data is kept in _storedData and rendered on demand. The dialog text is also kept
    /// per quest id in the static _history, so it outlives this form instance.
    /// </summary>
    public sealed class BattleQuestForm: MainForm
    {
        #region inner class
        /// <summary>
        /// Holds the name, sex and class for one placeholder key. _Subs creates or updates it in
        /// _nameSubstitutions, and _OnLabelDialogContext hands that dictionary to
        /// QuestAnswer.OnContextParam when the dialog label resolves its text.
        /// </summary>
        public
        class Substitution
        {
            /// <summary>
            /// Keys of the substitutions, as QuestAnswer.PlayerTypes numbers them: friends and
            /// enemies take consecutive keys from Friend0 and Enemy0.
            /// </summary>
            public enum Type
            {
                Hero = 0,
                Opponent = 1,
                /// <summary>
                /// The keys the code writes match these values: 0 and 1 for hero and speaker, 2
                /// plus the friend index, 5 plus the enemy index, and 9 for the reward text.
                /// </summary>
                Friend0 = 2,
                /// <summary>
                /// Friends with index 0 to 2 fit into keys 2 to 4 below this value. Enemies with
                /// index 0 to 3 take keys 5 to 8, below Outcome.
                /// </summary>
                Enemy0 = 5,
                /// <summary>
                /// Filled by _Subs(9, ...) with the bold reward string, drawn with medium icons.
                /// </summary>
                Outcome = 9
            }

            public Substitution() {
            }

            /// <summary>
            /// A value of -1 in sex or classId means unknown. UpdateData passes it for a hidden
            /// speaker and for the Outcome entry.
            /// </summary>
            public string name = string.Empty;
            public int sex = -1;
            public int classId = -1;
        }
        #endregion
        #region constants
        /// <summary>
        /// These prefixes go in front of a player phrase and a speaker phrase in _AddDialogPrase.
        /// </summary>
        private const string YOUR_TEXT_COLOR = "<color=000088>";
        private const string SPEAKER_TEXT_COLOR = "<color=000000>";
        #endregion
        #region cached widgets
        ///<summary>Кнопки: уйти, сразиться или поступиться</summary>
        [BindWidget("buttons_switch")]
        SwitchWidget _buttonsSwitch = null;
        [BindWidget("button_close")]
        ButtonWidget _btnClose = null;
        /// <summary>
        /// Receives the reward string with big icons and the reward items, so their hints can be
        /// shown.
        /// </summary>
        [BindWidget("reward_area")]
        HintedTextWidget _labelReward = null;
        [BindWidget("label_xp")]
        TextWidget _labelXp = null;
        ///<summary>Название квеста</summary>
        [BindWidget("label_questname")]
        TextWidget _lblQuestName = null;
        ///<summary>Текст диалога</summary>
        [BindWidget("label_dialogue")]
        TextViewWidget _lblDialog = null;
        [BindWidget("scroll_area")]
        ScrollAreaWidget _scrollAreaWidget = null;
        [BindWidget("hero")]
        HeroWidget _portrait = null;
        /// <summary>
        /// Shows the quest anger as a fraction from 0 to 1. Init hides it for the single-button
        /// layout.
        /// </summary>
        [BindWidget("progress_rage")]
        ProgressWidget _progress = null;
        [BindWidget("hero_inkognito")]
        ImageWidget _unknownPlayer = null;
        /// <summary>
        /// Tapping this area opens a hint with the current anger percentage.
        /// </summary>
        [BindWidget("progress_touch_area")]
        TouchAreaWidget _progress_touch_area = null;
        #endregion cached widgets
        /// <summary>
        /// Maps a quest id to the dialog text it last showed. Being static, it lets a reopened form
        /// continue the conversation. _updateHistory writes it and clearQuestHistory prunes it.
        /// </summary>
        static Dictionary<int, string> _history = new Dictionary<int, string>();
        /// <summary>
        /// Holds the result of the last answer, cast from the server integer. It stays UNKNOWN
        /// until the first answer. It decides whether history is kept, whether fight is re-enabled
        /// and which animation follows.
        /// </summary>
        BattleQuestData.ResultTypes _lastResult = BattleQuestData.ResultTypes.UNKNOWN;
        /// <summary>
        /// Set in UpdateData from the quest prototype. _ButtonPressed compares it with the hero's
        /// energy before starting a fight.
        /// </summary>
        int _curEnergyCost = 0;

        /// <summary>
        /// Portrait slots are kept in the child order of left_portraits and right_portraits. Friend
        /// index i uses _left[i], and enemy index i uses _right[i].
        /// </summary>
        List<HeroPortraitBattleQuestWidget> _left = new List<HeroPortraitBattleQuestWidget>();
        List<HeroPortraitBattleQuestWidget> _right = new List<HeroPortraitBattleQuestWidget>();
        /// <summary>
        /// Holds the accumulated dialog markup. While it is empty, UpdateData falls back to the
        /// stored history, and then to the quest description.
        /// </summary>
        string _dialogText = string.Empty;
        /// <summary>
        /// Stays 0 until setBattle runs. A non-zero value keeps the More button disabled in
        /// UpdateData.
        /// </summary>
        int _battleId = 0;
        /// <summary>
        /// Id of the speaker when it is a HeroLook, otherwise 0. _SetHeroPortrait compares it
        /// against each opponent to place the speaker sign.
        /// </summary>
        int _speakerId = 0;
        /// <summary>
        /// Stays true until an answer arrives. Until then, the bet request is sent without copying
        /// _lastResult into it.
        /// </summary>
        bool _firstAnswer = true;
        Dictionary<int, Substitution> _nameSubstitutions = new Dictionary<int, Substitution>();
        /// <summary>
        /// Caches one drawn portrait snapshot per unit, so repeated updates do not redraw.
        /// clearSnapshots destroys every entry.
        /// </summary>
        Dictionary<UnitRenderData, GeometrySnapshot> _questSnapshots = new Dictionary<UnitRenderData, GeometrySnapshot>();
        /// <summary>
        /// The hero's own portrait is drawn once and reused for the friend slot at index data.fc.
        /// </summary>
        GeometrySnapshot _heroSnapshot = null;
        /// <summary>
        /// Frame number that ends the speaker's talk animation, or -1 when nothing is awaited.
        /// </summary>
        int _finishAnimFrame = -1;
        /// <summary>
        /// This flag is static so that StopWaitingForBattle can reset it without a form reference.
        /// While set, it blocks closing the form and Store.
        /// </summary>
        static bool _waitBattleStart = false;
        BattleQuestData _storedData = null;

        protected override void _ConstructHierarchy() {
            base._ConstructHierarchy();
            ApplyProto("BattleQuestForm");
        }

        /// <summary>
        /// The buttons are subscribed before anything else. The speaker's view rectangle is the
        /// "anims" child box, enlarged by a quarter and a thirty-second of its height through
        /// integer division. For example, a height of 64 gives indents of 16 and 2.
        /// </summary>
        protected override void _OnConstructed() {
            base._OnConstructed();
            _subscribeButtons();
            _waitBattleStart = false;
            var ibox = _portrait.HeroObject.GetChildBBox("anims");
            ibox.Inflate(new RectIndent(0, 0, ibox.Height/4, ibox.Height/32));
            _portrait.ViewRect = ibox;
            _FillPortraitsLists();
            _progress_touch_area.tapped += HandleProgressLongHold;
            _scrollAreaWidget.moved += _OnScrollAreaMoved;
        }

        /// <summary>
        /// Keeps the dialog label's own scrollbar in step with the outer scroll area. The
        /// comparison avoids setting a position that is already current.
        /// </summary>
        void _OnScrollAreaMoved(ScrollAreaWidget area) {
            if(_lblDialog.VertScrollBar.ScrollPos != area.ScrollPos)
                _lblDialog.VertScrollBar.SetPos(area.ScrollPos);
        }

        /// <summary>
        /// Both switch pages are wired. Page "two" can hold More and Fight, and page "one" Fight
        /// only. Every handler is _ButtonPressed, which tells the buttons apart by comparing
        /// against the active page's buttons.
        /// </summary>
        void _subscribeButtons() {
            _btnClose.pressed += _ButtonPressed;

            var btnMore = TrainingForm.WidgetFindHelper.findTagNameChild("two", "button_more", _buttonsSwitch) as ButtonWidget;
            if (btnMore != null) {
                btnMore.pressed += _ButtonPressed;
            }

            var btnFight = TrainingForm.WidgetFindHelper.findTagNameChild("two", "button_fight", _buttonsSwitch) as ButtonWidget;
            if (btnFight != null) {
                btnFight.pressed += _ButtonPressed;
            }

            btnFight = TrainingForm.WidgetFindHelper.findTagNameChild("one", "button_fight", _buttonsSwitch) as ButtonWidget;
            if (btnFight != null) {
                btnFight.pressed += _ButtonPressed;
            } 
        }
        
        /// <summary>
        /// Children that are not HeroPortraitBattleQuestWidget are skipped, so a list index counts
        /// only portrait widgets.
        /// </summary>
        void _FillPortraitsLists() {
            var tLeftPack = FindDescendantByName("left_portraits");
            foreach (Widget tWidget in tLeftPack.ChildList) {
                HeroPortraitBattleQuestWidget tPortrait = tWidget as HeroPortraitBattleQuestWidget;
                if (tPortrait != null) {
                    _left.Add(tPortrait);
                }
            }

            var tRightPack = FindDescendantByName("right_portraits");
            foreach (Widget tWidget in tRightPack.ChildList) {
                HeroPortraitBattleQuestWidget tPortrait = tWidget as HeroPortraitBattleQuestWidget;
                if (tPortrait != null) {
                    _right.Add(tPortrait);
                }
            }
        }

        protected override void _OnDestroy() {
            // clear runs while the data is still stored, so that it can remove this form's change
            // listener from that data.
            clear();
            clearSnapshots();
            base._OnDestroy();
        }

        /// <summary>
        /// Returns the open BattleQuestForm found by Query, or null when none is open. The static
        /// phrase methods depend on this.
        /// </summary>
        public static BattleQuestForm Get() {
                return Query(delegate(Form form) {
                    return form is BattleQuestForm;
                }) as BattleQuestForm;
        }
                        
        public BattleQuestData getData() {
            return _storedData;
        }

        public void setData(BattleQuestData data) {
            _storedData = data;
        }

        public void resetData() {
            setData(null);
        }

        /// <summary>
        /// When data is given, the bquest.view query goes out and the layout is chosen on every
        /// call, even for the data already shown. The unq flag selects the single-fight-button page
        /// and hides the anger bar.
        /// </summary>
        public void Init(BattleQuestData data) {
            if (data != null) {
                BattleQuestViewRequestProtocolModel ent = new BattleQuestViewRequestProtocolModel();
                ent.id = data.qid;
                GameCore.NetworkClient.SendQuery("bquest.view", ent);
                if (data.unq) {
                    _buttonsSwitch.Switch("one");
                    _progress.Visible = false;
                    _progress_touch_area.Visible = false;
                }
                else {
                    _buttonsSwitch.Switch("two");
                    _progress.Visible = true;
                    _progress_touch_area.Visible = true;
                }
            }
            
            // Only a different quest rebuilds the form. clear must run before setData so that the
            // listener is removed from the previous data. Init(null) clears and stores null, and
            // UpdateData then returns at once.
            if (getData() != data) {
                clearSnapshots();
                clear();
                setData(data);
                if (data != null) {
                    data.addEventListener(GameEvent.BATTLEQUEST_CHANGED, onQuestChange);
                }
                UpdateData(data);
            }
        }

        /// <summary>
        /// Re-renders from the quest data that raised BATTLEQUEST_CHANGED.
        /// </summary>
        bool onQuestChange(Event evt) {
            UpdateData(evt.owner as BattleQuestData);
            return false;
        }

        /// <summary>
        /// Resets only the dialog state. Portrait snapshots are left to clearSnapshots.
        /// </summary>
        void clear() {
            _firstAnswer = true;
            _battleId = 0;
            _dialogText = string.Empty;
            _lastResult = BattleQuestData.ResultTypes.UNKNOWN;
            if (_lblDialog != null) {
                _lblDialog.Text = string.Empty;
            }
            var data = getData();
            if (data != null) {
                data.removeEventListener(GameEvent.BATTLEQUEST_CHANGED, onQuestChange);
            }
        }

        void clearSnapshots() {
            foreach (var w in _left) w.clear();
            foreach (var w in _right) w.clear();
            if (_heroSnapshot != null) {
                _heroSnapshot.Destroy();
                _heroSnapshot = null;
            }
            foreach (var p in _questSnapshots)
                p.Value.Destroy();
            _questSnapshots.Clear();
        }

        /// <summary>
        /// Each hero data update reapplies the fight button rule with the hero's current energy.
        /// </summary>
        protected override void _updateHero(HeroData hero) {
            _UpdateEnergy(hero.energy);
        }

        /// <summary>
        /// Puts the active fight button back to Normal unless the last result was TRADE_ANGER_OF or
        /// TRADE_BATTLE. Too little energy is handled later, when the button is pressed, by opening
        /// StaminaShopForm.
        /// </summary>
        void _UpdateEnergy(int energy) {
            var btnFight = _getCurrentFightButton();
            if (btnFight != null) {
                if (_lastResult != BattleQuestData.ResultTypes.TRADE_ANGER_OF && 
                    _lastResult != BattleQuestData.ResultTypes.TRADE_BATTLE) {
                    btnFight.SetState(ButtonWidget.State.Normal);
                }
            }
        }

        public void UpdateData(BattleQuestData data)
        {
            // Nothing is drawn until the quest data reports itself as initialised. The change
            // event triggers this method again later.
            if(data == null || !data.isInited())
                return;
            var btnFight = _getCurrentFightButton();
            var btnMore = _getCurrentMoreButton();

            if (btnMore != null) {
                // More is disabled once the quest is declined or a battle id has been assigned.
                btnMore.SetState((data.declined || _battleId != 0) ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);
            }

            HeroData hero = GameData.hero;

            var speaker = data.speaker;
            bool isSpeakerInited = (speaker != null) && speaker.isInited();
            _speakerId = (speaker is HeroLook) ? (speaker as HeroLook).id : 0;
            // A missing or uninitialised speaker shows the QUEST_HIDDEN_LABEL text and gets sex
            // and class -1.
            string speakerName = isSpeakerInited ? speaker.name : TextManager.Singleton.GetText("QUEST_HIDDEN_LABEL");
            int speakerSex = isSpeakerInited ? speaker.sex : -1;
            int speakerClass = isSpeakerInited ? speaker.classID : -1;

            // Keys 0, 1 and 9 are Hero, Opponent and Outcome in Substitution.Type.
            _Subs(0, FormattedText.getBold(hero.name), hero.sex, hero.classID);
            _Subs(1, FormattedText.getBold(speakerName), speakerSex, speakerClass);
            _Subs(9, FormattedText.getBold(data.reward2str(false, false, GameRender.IconSize.MEDIUM, true)), -1, -1);

            {
                if (_labelReward != null) {
                    _labelReward.Text = FormattedText.getBold(data.reward2str(false, false, GameRender.IconSize.BIG, false));
                	_labelReward.setItems(data.getRewardItems());
                }
                if (_labelXp != null && data.reward != null) {
                    _labelXp.Text = data.reward.exp.ToString() + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, GameRender.IconSize.BIG);
                }
                if (_progress != null) {
                    // Animates the anger bar toward anger divided by 100. For example, an anger of
                    // 40 targets 0.4.
                    Tween.To(_progress, 1, 0.5f).Target(data.anger / 100.0f).Start(TweenManagerAccessor.Manager());
                }
            }

            // An anger of 100 or more disables both buttons after their earlier state was set.
            if (data.anger >= 100) {
                if (btnFight != null) {
                    btnFight.SetState(ButtonWidget.State.Disabled);
                }
                if (btnMore != null) {
                    btnMore.SetState(ButtonWidget.State.Disabled);
                }
            }
 
            QuestPrototype proto = GameData.getQuestProto(data.qid);
            if (proto != null) {
                if (_lblQuestName != null) {
                    _lblQuestName.TextId = proto.name;
                }
                if (btnFight != null) {
                    // A non-zero energyPercent is a percentage of the hero's maximum energy, using
                    // integer division. For example, 15 percent of 130 is 1950 / 100 = 19.
                    // Otherwise the flat energy value is used, and any result of 0 or less becomes
                    // 1.
                    int consumeEnergy = (proto.energyPercent != 0) ? (proto.energyPercent * GameData.hero.max_enrg)/ 100 : proto.energy;
                    if(consumeEnergy <= 0) {
                        consumeEnergy = 1;
                    }
                    btnFight.Text = TextManager.Singleton.GetText("TEXTID_QUEST_INSIDE_3") + "       " + consumeEnergy.ToString() + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.BIG);
                    _curEnergyCost = consumeEnergy;
                    // Reapplies the last-result rule to the fight button now that the cost label
                    // has changed.
                    _UpdateEnergy(GameData.hero.energy);
                }


                // Keeps the text already built in this session, otherwise takes the stored history
                // for the quest. Only when both are empty is the description added, and that also
                // disables both buttons through _AddDialogPrase.
                _dialogText = !string.IsNullOrEmpty(_dialogText) ? _dialogText : _getHistory(data.qid);
                if (string.IsNullOrEmpty(_dialogText)) {
                    _AddDialogPrase(proto.description, false);
                }
            }


            // The shared customizer unpacks the speaker, and its unitData is then handed to the
            // portrait.
            if (data.speaker != null && data.speaker.isInited()) {
                UnitCustomizer customizer = GameRender.customizer;
                customizer.unpackUnit(data.speaker);
                _portrait.unitData = customizer.unitData;
                _portrait.updateUnitData(true);
                _portrait.HeroObject.playEyesAnim();
                _portrait.Visible = true;
                _unknownPlayer.Visible = false;
            }
            else {
                // When _unknownPlayer is not bound, the speaker portrait's visibility is left as
                // it is.
                if (_unknownPlayer !=null) {
                    _unknownPlayer.Visible = true;
                    _portrait.Visible = false;
                }
            }

            // data.fc is the left slot that shows the hero. Values of 4 or more leave the hero
            // without a portrait.
            if (data.fc < 4)
            {
                HeroPortraitBattleQuestWidget portraitFriend = _left[data.fc];
                if(portraitFriend != null) {
                    if(_heroSnapshot == null)
                    {
                        UnitData heroUnitData = HeroPortraitWidgetBase.GetUnitData(GameData.hero);
                        _heroSnapshot = HeroPortraitHelper.DrawHeroPortraits(HeroPortraitWidget.portraitSize, new List<UnitData>() {heroUnitData}, new List<bool>() {false})[0];
                    }
                    portraitFriend.clear();
                    portraitFriend.setPortrait(_heroSnapshot);
                    portraitFriend.setData(GameData.hero);
                    portraitFriend.setNormal();
                    portraitFriend.showSpeakerSign (false);
                    portraitFriend.setName(FormattedText.getBold(GameData.hero.name));
                    portraitFriend.setLevel(GameData.hero.lvl);
                }
            }

            // Collects the units that have no cached snapshot and draws them in one batch. Enemies
            // are flipped. The snapshots come back indexed like the input lists, which is how they
            // are matched to units below.
            if (data.friends != null || data.enemies != null)
            {
                List<UnitRenderData> questObservers = new List<UnitRenderData>();
                List<UnitData> unitDataList = new List<UnitData>();
                List<bool> flipList = new List<bool>();

                if (data.friends != null)
                    foreach (var unitRenderData in data.friends)
                    {
                        if(_questSnapshots.ContainsKey(unitRenderData))
                            continue;
                        var unitData = HeroPortraitWidgetBase.GetUnitData(unitRenderData);
                        if(unitData != null)
                        {
                            questObservers.Add(unitRenderData);
                            unitDataList.Add(unitData);
                            flipList.Add(false);
                        }
                    }

                if (data.enemies != null)
                    foreach (var unitRenderData in data.enemies)
                    {
                        if(_questSnapshots.ContainsKey(unitRenderData))
                            continue;
                        var unitData = HeroPortraitWidgetBase.GetUnitData(unitRenderData);
                        if(unitData != null)
                        {
                            questObservers.Add(unitRenderData);
                            unitDataList.Add(unitData);
                            flipList.Add(true);
                        }
                    }

                if (questObservers.Count > 0)
                {
                    var snapshots = HeroPortraitHelper.DrawHeroPortraits(HeroPortraitWidget.portraitSize, unitDataList, flipList);
                    for(var i = 0; i < questObservers.Count; i++)
                        _questSnapshots.Add(questObservers[i], snapshots[i]);
                }
            }

            // Every friend and enemy slot is refreshed on each update. A unit without a snapshot
            // passes null.
            int ind;
            if (data.friends != null) {
                for (ind = 0; ind < data.friends.Count; ind++) {
                    _SetHeroPortrait(data.friends[ind], ind, false, (_questSnapshots.ContainsKey(data.friends[ind])) ? _questSnapshots[data.friends[ind]] : null);
                }
            }
            if (data.enemies != null) {
                for (ind = 0; ind < data.enemies.Count; ind++) {
                    _SetHeroPortrait(data.enemies[ind], ind, true, (_questSnapshots.ContainsKey(data.enemies[ind])) ? _questSnapshots[data.enemies[ind]] : null);
                }
            }
            updateSubstitutions();
        }

        /// <summary>
        /// Looks up the button only within the currently active switch page, so the result can be
        /// null. Every caller checks for that.
        /// </summary>
        ButtonWidget _getCurrentMoreButton() {
            var btnMore = TrainingForm.WidgetFindHelper.findTagNameChild(_buttonsSwitch.ActiveTag, "button_more", _buttonsSwitch) as ButtonWidget;
            return btnMore;
        }

        ButtonWidget _getCurrentFightButton() {
            var btnFight = TrainingForm.WidgetFindHelper.findTagNameChild(_buttonsSwitch.ActiveTag, "button_fight", _buttonsSwitch) as ButtonWidget;
            return btnFight;
        }

        /// <summary>
        /// An uninitialised opponent sets its slot to Unknown, sets level 0 and returns without a
        /// substitution. Otherwise the slot is filled, and key 2 + index or 5 + index is set. For
        /// example, the second enemy (index 1) writes key 6.
        /// </summary>
        void _SetHeroPortrait(UnitRenderData opponent, int index, bool isEnemy, GeometrySnapshot heroSnapshot) {
            HeroPortraitBattleQuestWidget portrait = null;
            int vsNumber = 0;

            bool isInited = (opponent != null) && opponent.isInited();
            if (isEnemy) {
                portrait = _right[index];
                vsNumber = 5 + index;
            }
            else {
                portrait = _left[index];
                vsNumber = 2 + index;
            }

            if (portrait != null && !isInited) {
                portrait.setState(HeroPortraitBattleQuestWidget.State.Unknown);
                portrait.setLevel(0);
                return;
            }
            

            portrait.clear();
            portrait.setPortrait(heroSnapshot);
            portrait.setNormal();
            portrait.setData(opponent);
            portrait.setLevel(opponent.lvl);
            
            // Ids come from HeroLook or NPCSearchData, and any other type counts as 0. That 0 also
            // matches when the speaker is not a HeroLook.
            int id = (opponent is HeroLook) ? (opponent as HeroLook).id : (opponent is NPCSearchData) ? (opponent as NPCSearchData).id : 0;
            if (id == _speakerId) {
                portrait.showSpeakerSign(true);
            }
            else {
                portrait.showSpeakerSign (false);
            }
            // The portrait gets the plain name, while the dialog substitution gets the bold form.
            portrait.setName(opponent.name);
            _Subs(vsNumber, FormattedText.getBold(opponent.name), opponent.sex, opponent.classID);
        }

        /// <summary>
        /// Pushes _dialogText, with its substitution context and reward items, into the label. It
        /// then scrolls to the end and saves the history.
        /// </summary>
        void updateSubstitutions() {
            if (_lblDialog != null && _dialogText != null) {
                _lblDialog.Context = _OnLabelDialogContext;
                _lblDialog.Text = _dialogText;
            	_lblDialog.setItems(getData().getRewardItems());
                _lblDialog.UpdateData(true);
                _updateScroll();
                _updateHistory();
            }
        }

        /// <summary>
        /// Inserts or overwrites the entry for a key. A key mapped to null gets a fresh
        /// Substitution.
        /// </summary>
        void _Subs(int type, string name, int sex, int classId) {
            Substitution subData = null;
            if (!_nameSubstitutions.TryGetValue(type, out subData) || subData == null) {
                subData = new Substitution();
                _nameSubstitutions.Add(type, subData);
            }
            subData.name = name;
            subData.sex = sex;
            subData.classId = classId;
        }

        /// <summary>
        /// History is written only after an answer has set _lastResult. A TRADE_ANGER_OF or
        /// TRADE_BATTLE result removes the entry instead, so the next opening starts again from the
        /// description.
        /// </summary>
        void _updateHistory() {
            var data = getData();
            if (data == null) {
                return;
            }
            if (_lastResult == BattleQuestData.ResultTypes.UNKNOWN) {
                return;
            }
            if (_lastResult == BattleQuestData.ResultTypes.TRADE_ANGER_OF ||
                _lastResult == BattleQuestData.ResultTypes.TRADE_BATTLE) {
                _history.Remove(data.qid);
                return;
            }
            string textHistory = _lblDialog.Text;
            if (!_history.ContainsKey(data.qid)) {
                _history.Add(data.qid, textHistory); 
            } else {
                _history[data.qid] = textHistory;
            }
        }

        /// <summary>
        /// Keeps history only for battle quests in the current quest list whose anger is above 0.
        /// Every other id, including quests missing from the list, is removed.
        /// </summary>
        public static void clearQuestHistory() {
            if (_history.Keys.Count == 0) {
                return;
            }

            var source = GameData.questList.value;
            var keys = new List<int>(_history.Keys);

            if (source != null) {
                foreach (var item in source) {
                    if (item.isBattle()) {
                        var castItem = item as BattleQuestData;
                        if ((castItem != null) && (castItem.anger > 0)) {
                            keys.Remove(castItem.qid);
                        }
                    }
                }
            }

            foreach (var qid in keys) {
                _history.Remove(qid);
            }
        }

        /// <summary>
        /// Returns null when the quest has no stored history.
        /// </summary>
        static string _getHistory(int questId) {
            string data = null;
            _history.TryGetValue(questId, out data);
            return data;
        }

        /// <summary>
        /// Appends "Name: text", with a colour prefix, to the label's current text. A "&lt;br&gt;"
        /// goes before it when text already exists. The Outcome substitution is refreshed first.
        /// Afterwards, both buttons stay disabled until a later data or hero update re-enables
        /// them.
        /// </summary>
        void _AddDialogPrase(string textId, bool isYou) {
            var data = getData();
            if (data == null) {
                return;
            }
            if (string.IsNullOrEmpty(textId)) {
                return;
            }
            string speakerName = ((data.speaker != null) && data.speaker.isInited()) ? data.speaker.name : TextManager.Singleton.GetText("QUEST_HIDDEN_LABEL");
            string name = isYou ? GameData.hero.name : speakerName;
            string phrase = (isYou ? YOUR_TEXT_COLOR : SPEAKER_TEXT_COLOR) + FormattedText.getBold(name) + ": ";
            phrase += TextManager.Singleton.GetText(textId);
            _Subs(9, FormattedText.getBold(data.reward2str(false, false, GameRender.IconSize.MEDIUM, true)), -1, -1);
            // Starting from the label text, rather than _dialogText, makes the phrase follow
            // whatever the label currently shows, including restored history.
            _dialogText = _lblDialog.Text;
            {
                int length = _dialogText.Length;
                if (length > 0) {
                    _dialogText += "<br>";
                }
                _dialogText += phrase;
            }
            updateSubstitutions();

            var btnFight = _getCurrentFightButton();
            if (btnFight != null) {
                btnFight.SetState(ButtonWidget.State.Disabled);
            }

            var btnMore = _getCurrentMoreButton();
            if (btnMore != null) {
                btnMore.SetState(ButtonWidget.State.Disabled);
            }
        }

        /// <summary>
        /// This phrase is attributed to the hero. Nothing happens when no BattleQuestForm is open.
        /// </summary>
        public static void addQuestionDialogPhrase(int questionId) {
            QuestAnswer answer = GameData.getQuestAnswer(questionId);
            var form = Get();
            if (form != null) {
                form._addQuestionDialogPhrase(answer.text);
            }
        }

        /// <summary>
        /// This phrase is attributed to the speaker. With a missing answer the phrase is null, so
        /// _AddDialogPrase returns early while _onDialogEnd still runs.
        /// </summary>
        public static void addAnswerDialogPhrase(int answerId, int result) {
            QuestAnswer answer = GameData.getQuestAnswer(answerId);
            string phrase = (answer != null) ? answer.text : null;
            var form = Get();
            if (form != null) {
                form._addAnswerDialogPhrase(phrase, (BattleQuestData.ResultTypes)result);
            }
        }

        void _addQuestionDialogPhrase(string textId) {
            _AddDialogPrase(textId, true);
        }

        void _addAnswerDialogPhrase(string textId, BattleQuestData.ResultTypes result) {
            // The result is stored before the phrase is added, so the _updateHistory call inside
            // updateSubstitutions already sees it.
            _lastResult = result;
            _firstAnswer = false;
            _AddDialogPrase(textId, false);
            _onDialogEnd();
        }

        /// <summary>
        /// Runs any pending deferred action first and forgets any awaited frame. It then disables
        /// both buttons and marks the quest declined on TRADE_ANGER_OF. TRADE_BET and TRADE_BATTLE
        /// play TALK_YES, and other results play TALK_NO when declined, otherwise TALK_YES.
        /// </summary>
        void _onDialogEnd() {
            var data = getData();
            if (data == null) {
                return;
            }
            if (_postFinishAnimAction != null) {
                _postFinishAnimAction.Invoke();
                _postFinishAnimAction = null;
            }
            _finishAnimFrame = -1;
            var btnFight = _getCurrentFightButton();
            if (btnFight != null) {
                btnFight.SetState(ButtonWidget.State.Disabled);
            }

            var btnMore = _getCurrentMoreButton();
            if (btnMore != null) {
                btnMore.SetState(ButtonWidget.State.Disabled);
            }

            bool bDeclined = _lastResult == BattleQuestData.ResultTypes.TRADE_ANGER_OF;
            data.declined = bDeclined; 
            GameEnum.eAnims actionAnim = GameEnum.eAnims.STAND;
            if (!_lastResult.Equals(BattleQuestData.ResultTypes.TRADE_BET) && !_lastResult.Equals(BattleQuestData.ResultTypes.TRADE_BATTLE)) {
                actionAnim = bDeclined ? GameEnum.eAnims.TALK_NO : GameEnum.eAnims.TALK_YES;
            } else {
                actionAnim = GameEnum.eAnims.TALK_YES;
            }

            if (actionAnim != GameEnum.eAnims.STAND) {
                string actionAnimName = GameEnum.eAnims_Name(actionAnim);
                _portrait.Action = actionAnimName;
                // The data notification is postponed until the talk animation ends. See
                // _onFrameEvent.
                _subscribeToFinishAnim();
            }
            else {
                data.notify();
            }

            _updateScroll();
        }
        /// <summary>
        /// UpdateView must run first so that MaxScrollPos reflects the new text. Both scrollers are
        /// then set to that maximum, which shows the latest phrase.
        /// </summary>
        void _updateScroll() {
            _lblDialog.UpdateView(true);
            float max = _lblDialog.VertScrollBar.MaxScrollPos;
            _scrollAreaWidget.ScrollLength = max;
            _scrollAreaWidget.SetRange(0, max);
            _scrollAreaWidget.SetPos(max);
            _lblDialog.VertScrollBar.ScrollPos = max;
        }

        /// <summary>
        /// Метод подписывает BattleQuestForm на событие завершения анимации стикера
        /// </summary>
        void _subscribeToFinishAnim() {
            // Waits for the frame labelled "finished", or for the last frame when no such label
            // exists. With no labels at all, the frame stays -1 and only an error is logged.
            _finishAnimFrame = -1;
            var labels = _portrait.HeroObject.Labels;
            if (labels != null) {
                if (!labels.TryToFind("finished", out _finishAnimFrame)) {
                    _finishAnimFrame = _portrait.HeroObject.TotalFrames - 1;
                }
            }

            if (_finishAnimFrame >= 0) {
                _portrait.HeroObject.addEventListener(GameEvent.EVT_WIDGET_FRAME, _onFrameEvent);
            } else {
                Log.e ("Impossible!!");
            }
        }

        /// <summary>
        /// Runs the action queued by _onFrameEvent on the next update, outside the frame event
        /// callback, and then drops it.
        /// </summary>
        public override void OnUpdate (float delta) {
            base.OnUpdate (delta);
            if (_postFinishAnimAction != null) {
                _postFinishAnimAction.Invoke();
                _postFinishAnimAction = null;
            }
        }

        /// <summary>
        /// Queued by _onFrameEvent with +=. Both OnUpdate and _onDialogEnd invoke it and reset it
        /// to null.
        /// </summary>
        System.Action _postFinishAnimAction = null;

        /// <summary>
        /// Acts only on the awaited frame and resets it to -1, so later frames are ignored. The
        /// queued action notifies the data and returns the speaker to STAND. After TALK_END the
        /// portrait is flipped, and after TRADE_BATTLE it switches to IDLE.
        /// </summary>
        bool _onFrameEvent(Event evt) {
            HeroOnFrameEvent graphicalEvent = evt as HeroOnFrameEvent;
            if (graphicalEvent.curFrame == _finishAnimFrame) {
                _finishAnimFrame = -1;
                _postFinishAnimAction += delegate() {
                    var data = getData();
                    data.notify();
                    string animPrev = _portrait.HeroObject.Action;
                    _portrait.Action = GameEnum.eAnims_Name(GameEnum.eAnims.STAND);
                    if (animPrev == GameEnum.eAnims_Name(GameEnum.eAnims.TALK_END)) {
                        _portrait.Flip = true;
                    } else if (_lastResult == BattleQuestData.ResultTypes.TRADE_BATTLE) {
                        _portrait.Action = GameEnum.eAnims_Name(GameEnum.eAnims.IDLE);
                    }
                };
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records the battle id and locks both buttons. The coroutine runs on GameCore.Instance
        /// and fetches the battle after 2 seconds.
        /// </summary>
        public void setBattle(int battleId) {
            _battleId = battleId;

            var btnMore = _getCurrentMoreButton();
            if (btnMore != null) {
                btnMore.SetState(ButtonWidget.State.Disabled);
            }

            var btnFight = _getCurrentFightButton();
            if (btnFight != null) {
                btnFight.SetState(ButtonWidget.State.Disabled);
            }

            GameCore.Instance.StartCoroutine(_StartBattleAfterSeconds(2.0f));
        }

        IEnumerator _StartBattleAfterSeconds(float seconds) {
            yield return new WaitForSeconds(seconds);
            onBattleTimer();
        }

        /// <summary>
        /// The battle is requested only when the id is positive and both the quest data and its
        /// prototype exist.
        /// </summary>
        void onBattleTimer() {
            var data = getData();
            QuestPrototype proto = (data != null) ? data.proto() : null;
            if ((_battleId > 0) && (data != null) && (proto != null)) {
                BattleHandler.getBattleFromServer(_battleId, true, data.qid);
            }

        }

        /// <summary>
        /// Close is ignored while a battle start is pending. Fight opens the stamina shop when
        /// energy is below the cost; otherwise it sends bquest.start and sets the waiting flag.
        /// More sends bquest.bet, carrying the last result as the bet once an answer has arrived.
        /// </summary>
        void _ButtonPressed(ButtonWidget btn) {
            var btnMore = _getCurrentMoreButton();
            var btnFight = _getCurrentFightButton();
            if (btn == _btnClose) {
                if (_waitBattleStart) {
                    return;
                }
                MainForm.RestoreLast ();
            } else if (btn == btnFight) {
                if (GameData.hero.energy < _curEnergyCost) {
                    Widget.Spawn<StaminaShopForm>();
                    return;
                }
                var data = getData();
                if (data == null) {
                    return;
                }
                if (data.qid != 0) {
                    GameData.storedHeroData.setUpdateFlags(12, true);
                    BattleQuestStartRequestProtocolModel ent = new BattleQuestStartRequestProtocolModel();
                    ent.id = data.qid;
                    GameCore.NetworkClient.SendQuery("bquest.start", ent, true, 15.0d);
                    _waitBattleStart = true;
                    _heroData.setConversionFlag(51, true);
                }
            } else if (btn == btnMore) {
                var data = getData();
                if (data == null) {
                    return;
                }
                BattleQuestBetRequestProtocolModel ent = new BattleQuestBetRequestProtocolModel();
                ent.id = data.qid;
                if (data.qid != 0) {
                    if (!_firstAnswer) {
                        ent.bet = (int)_lastResult;
                    }
                    GameCore.NetworkClient.SendQuery("bquest.bet", ent, true, 15.0d);
                }
            }
        }

        private void HandleProgressLongHold(TouchAreaWidget widget) {
            var form = Widget.Spawn<CommonHintForm>();
            // The percentage is truncated. For example, a value of 0.457 shows 45%.
            int percent = (int)(_progress.Value * 100);
            form.addText(percent+"%", HorzAlign.Center);
            // The hint is anchored at the bar's right edge, at half its height.
            form.SetHintedPos(new Vector(_progress.ScreenPos.x + _progress.Width, _progress.ScreenPos.y + _progress.Height / 2));
        }

        
        /// <summary>
        /// No restore action is given while a battle start is pending, or when the quest is
        /// missing, uninitialised or declined. Otherwise the closure keeps only qid, and it reopens
        /// the form with the quest looked up at restore time.
        /// </summary>
        protected override History.RestoreAction Store() {
            if (_waitBattleStart) {
                return null;
            }
            var data = _storedData;
            if (data == null || !data.isInited() || data.declined) {
                return null;
            }
            int qid = data.qid;
            return () => {
                var form = Widget.Spawn<BattleQuestForm>();
                var b = GameData.getQuest(qid) as BattleQuestData;
                form.Init(b);
                return true;
            };
        }

        public static void StopWaitingForBattle() {
            _waitBattleStart = false;
        }
        
        /// <summary>
        /// Resolves dialog placeholders from the current substitution dictionary.
        /// </summary>
        void _OnLabelDialogContext (string theName, ref string theValue, ref bool theResult) {
            QuestAnswer.OnContextParam(_nameSubstitutions, theName, ref theValue, ref theResult);
        }
    }
}
