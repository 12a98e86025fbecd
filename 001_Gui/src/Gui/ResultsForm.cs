/*
 * Shows the results of one concert: a top list of up to five places, the viewed hero's place and
 * prizes, and a row of stages with the opponent and the nomination laurels of the selected stage.
 * The static show method finds or spawns the form and sends one or two concert.res queries.
 * ConcertData passed to the static init then goes to _init, which refreshes the time, top list and
 * zeppelin for every response and, for the awaited hero only, the stats, prizes and stages.
 * _firstUpdateHeroId decides which response is the awaited one, and _inited keeps all input
 * ignored until that full update has run. Tapping a row, portrait or emblem queries that hero's
 * results, and Store lets history reopen the same hero and stage from cached data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using static GameCore;
using Logic.ProtocolModels;
using UnityEngine;
using Logic;
using static Gui.History;
using Audio;
using Animations;
using Logic.Group;
using Units;
using Event = Logic.Event;

namespace Gui
{
    public class ResultsForm : MainForm
    {
        /// <summary>
        /// Labels for the viewed hero; they stay hidden until _updateHeroStats fills them.
        /// </summary>
        [BindWidget("label_stats_player_name")]
        private HintedTextWidget _lblPlayerName = null;
        [BindWidget("label_stats_group_name")]
        private HintedTextWidget _lblGroupName = null;

        [BindWidget("label_place")]
        private TextWidget _lblPlayerPlace = null;

        [BindWidget("label_time")]
        private TextWidget _lblTime = null;

        /// <summary>
        /// Arrows that move the five-button stage window by one stage; _updateStageButtons enables
        /// each only when stages exist beyond that edge.
        /// </summary>
        [BindWidget("button_left")]
        private ButtonWidget _btnLeft = null;

        [BindWidget("button_right")]
        private ButtonWidget _btnRight = null;

        /// <summary>
        /// Marker that _trySelectSlot moves to the Y of the selected top-list row.
        /// </summary>
        [BindWidget("image_slot_selector")]
        private ImageWidget _imgSlotSelector = null;

        /// <summary>
        /// Top-list rows, gathered into _topListWidgets in this order so that row i becomes the
        /// widget of slot i.
        /// </summary>
        [BindWidget("slot_player_1")]
        private Widget _slotPlayer_1 = null;
        [BindWidget("slot_player_2")]
        private Widget _slotPlayer_2 = null;
        [BindWidget("slot_player_3")]
        private Widget _slotPlayer_3 = null;
        [BindWidget("slot_player_4")]
        private Widget _slotPlayer_4 = null;
        [BindWidget("slot_player_5")]
        private Widget _slotPlayer_5 = null;

        /// <summary>
        /// Five stage buttons; button i shows stage _startVisualStageIndex + i.
        /// </summary>
        [BindWidget("button_stage_1")]
        private ButtonWidget _btnStage_1 = null;
        [BindWidget("button_stage_2")]
        private ButtonWidget _btnStage_2 = null;
        [BindWidget("button_stage_3")]
        private ButtonWidget _btnStage_3 = null;
        [BindWidget("button_stage_4")]
        private ButtonWidget _btnStage_4 = null;
        [BindWidget("button_stage_5")]
        private ButtonWidget _btnStage_5 = null;

        /// <summary>
        /// Host for the zeppelin prefab that _initZepp spawns once.
        /// </summary>
        [BindWidget("zeppelin")]
        private Widget _zepp = null;

        /// <summary>
        /// Main animated figure: the viewed hero in personal concerts, the headliner in group ones;
        /// hidden until its hero data arrives.
        /// </summary>
        [BindWidget("hero")]
        private HeroWidget _heroAnim = null;

        /// <summary>
        /// Touch area over the top list; touches are hit-tested against each enabled row.
        /// </summary>
        [BindWidget("top_list")]
        private TouchAreaWidget _topList = null;

        /// <summary>
        /// Figures for up to three group members other than the headliner.
        /// </summary>
        [BindWidget("group_anim_0")]
        private HeroWidget _groupAnim_0 = null;
        [BindWidget("group_anim_1")]
        private HeroWidget _groupAnim_1 = null;
        [BindWidget("group_anim_2")]
        private HeroWidget _groupAnim_2 = null;

        /// <summary>
        /// Holds the none, one, two and three prize layouts, picked by prize count in
        /// _updatePrizes.
        /// </summary>
        [BindWidget("switch_prizes")]
        private SwitchWidget _switchPrizes = null;

        /// <summary>
        /// Background, win/lose result and personal/group fight panels of the selected stage.
        /// </summary>
        [BindWidget("switch_fight_bg")]
        private SwitchWidget _switchFightBg = null;
        [BindWidget("switch_fight_res")]
        private SwitchWidget _switchFightRes = null;
        [BindWidget("switch_fight_type")]
        private SwitchWidget _switchFightType = null;
        /// <summary>
        /// Shown instead of the result and fight-type panels when the selected stage was skipped.
        /// </summary>
        [BindWidget("skipped_state")]
        private Widget _skippedState = null;

        /// <summary>
        /// Both buttons load the selected stage's battle through BattleHandler.
        /// </summary>
        [BindWidget("button_pers_look")]
        private ButtonWidget _btnPersonalFight = null;
        [BindWidget("button_group_look")]
        private ButtonWidget _btnGroupFight = null;

        /// <summary>
        /// Laurels for personal concerts, three per side: left for the viewed hero, right for the
        /// opponent of the selected stage.
        /// </summary>
        [BindWidget("nomination_personal_left_0")]
        private ConcertNominationWidget _nomPersonalLeft_0 = null;
        [BindWidget("nomination_personal_left_1")]
        private ConcertNominationWidget _nomPersonalLeft_1 = null;
        [BindWidget("nomination_personal_left_2")]
        private ConcertNominationWidget _nomPersonalLeft_2 = null;
        [BindWidget("nomination_personal_right_0")]
        private ConcertNominationWidget _nomPersonalRight_0 = null;
        [BindWidget("nomination_personal_right_1")]
        private ConcertNominationWidget _nomPersonalRight_1 = null;
        [BindWidget("nomination_personal_right_2")]
        private ConcertNominationWidget _nomPersonalRight_2 = null;

        /// <summary>
        /// The same three-per-side laurels for group concerts; _selectStage uses only the set
        /// matching _data.isGroup().
        /// </summary>
        [BindWidget("nomination_group_left_0")]
        private ConcertNominationWidget _nomGroupLeft_0 = null;
        [BindWidget("nomination_group_left_1")]
        private ConcertNominationWidget _nomGroupLeft_1 = null;
        [BindWidget("nomination_group_left_2")]
        private ConcertNominationWidget _nomGroupLeft_2 = null;
        [BindWidget("nomination_group_right_0")]
        private ConcertNominationWidget _nomGroupRight_0 = null;
        [BindWidget("nomination_group_right_1")]
        private ConcertNominationWidget _nomGroupRight_1 = null;
        [BindWidget("nomination_group_right_2")]
        private ConcertNominationWidget _nomGroupRight_2 = null;

        /// <summary>
        /// Names and portraits of the viewed hero (player side) and of the selected stage's
        /// opponent (enemy side) in personal concerts.
        /// </summary>
        [BindWidget("label_player_name")]
        private HintedTextWidget _playerName = null;
        [BindWidget("label_enemy_name")]
        private HintedTextWidget _enemyName = null;

        [BindWidget("player_portrait")]
        private HeroPortraitWidget _playerPortrait = null;
        [BindWidget("enemy_portrait")]
        private HeroPortraitWidget _enemyPortrait = null;

        /// <summary>
        /// Group names and emblem hosts of the two sides in group concerts.
        /// </summary>
        [BindWidget("label_player_group_name")]
        private HintedTextWidget _playerGroupName = null;
        [BindWidget("label_enemy_group_name")]
        private HintedTextWidget _enemyGroupName = null;

        [BindWidget("widget_player_group_emblem")]
        private TouchAreaWidget _playerGroupEmblemPlace = null;
        [BindWidget("widget_enemy_group_emblem")]
        private TouchAreaWidget _enemyGroupEmblemPlace = null;

        /// <summary>
        /// Laurel widgets gathered by side in _OnConstructed so that _selectStage can fill them by
        /// index 0 to 2.
        /// </summary>
        private ConcertNominationWidget[] _stageLeftPlayerNoms = new ConcertNominationWidget[3];
        private ConcertNominationWidget[] _stageRightPlayerNoms = new ConcertNominationWidget[3];
        private ConcertNominationWidget[] _stageLeftGroupNoms = new ConcertNominationWidget[3];
        private ConcertNominationWidget[] _stageRightGroupNoms = new ConcertNominationWidget[3];

        /// <summary>
        /// One stage in display order. Skipped stages have no fight and count as wins; the rest
        /// wrap one fight from res.fts.
        /// </summary>
        private struct StageData
        {
            public bool win;
            public bool skipped;
            public BattleInfoData fight;
        }

        /// <summary>
        /// Filled in screen order in _OnConstructed; a stage button's index is its offset in the
        /// window, a row widget's index is its slot index.
        /// </summary>
        private List<ButtonWidget> _stageButtons = new List<ButtonWidget>();
        private List<Widget> _topListWidgets = new List<Widget>();

        /// <summary>
        /// Stage button textures, chosen by win or loss in _updateStageButtons.
        /// </summary>
        private readonly string BUTTON_WIN_TEXTURE_ID = "textures/ConcertsResultsForm/button_yellow_stage";
        private readonly string BUTTON_LOSE_TEXTURE_ID = "textures/ConcertsResultsForm/button_red_stage";

        /// <summary>
        /// One top-list row. id is the hero the row stands for: the first member of the row's team,
        /// the player's own hero in a substituted fifth row, or -1 for the ellipsis row. noms stays
        /// null until a nomination won by id is found, and the laurel layout in _initTopList tests
        /// that null.
        /// </summary>
        private struct TopListSlot
        {
            public string name;
            public Widget widget;
            public int id;
            public bool selected;
            public bool enabled;
            public bool winGrandPrix;
            public List<ConcertNominationData> noms;
            public ConcertTopRowProtocolModel data;
        }

        /// <summary>
        /// Grand prix flag and nominations of the hero the latest result is for; read by
        /// _updatePrizes.
        /// </summary>
        private struct HeroStatsData
        {
            public bool winGrandPrix;
            public List<ConcertNominationData> noms;
        }

        /// <summary>
        /// Built by _updateStages; null until the first full update.
        /// </summary>
        private StageData[] _stages;
        /// <summary>
        /// Five slots for the five row widgets; slots never filled keep default values, so enabled
        /// is false and widget is null.
        /// </summary>
        private TopListSlot[] _slots = new TopListSlot[5];

        /// <summary>
        /// Set after a full update in _init and cleared when another row is requested; the input
        /// handlers return early while it is false.
        /// </summary>
        private bool _inited = false;
        /// <summary>
        /// Highlighted top-list row, derived from the place in each result.
        /// </summary>
        private int _selectedSlot = 0;
        /// <summary>
        /// Index into _stages of the shown stage; -1 before any stage is shown.
        /// </summary>
        private int _selectedStage = -1;
        /// <summary>
        /// Index of the stage shown on the leftmost stage button.
        /// </summary>
        private int _startVisualStageIndex = 0;
        /// <summary>
        /// Stage passed to show for the next _updateStages; reset to -1 once used.
        /// </summary>
        private int _initialSelectedStage = -1;
        /// <summary>
        /// Hero id of the result that last rebuilt the top list, saved by Store.
        /// </summary>
        private int _topListHeroId = -1;
        /// <summary>
        /// Hero whose response triggers the full update; any value of 0 or below lets every
        /// response do so.
        /// </summary>
        private int _firstUpdateHeroId = -1;
        private ConcertData _data;
        /// <summary>
        /// Comma-separated hero links of group members, extended as each member's data arrives.
        /// </summary>
        private string _groupNameStr = "";
        /// <summary>
        /// Result the top list was last built from; _initTopListInternal compares new results with
        /// it to decide whether to rebuild.
        /// </summary>
        private ConcertResultData _result;
        private HeroStatsData _heroStats;
        private HeroWidget[] _groupAnims = new HeroWidget[3];

        public ResultsForm()
        {            
        }

        /// <summary>
        /// Finds the open results form through Query; null when none is open.
        /// </summary>
        public static ResultsForm Instance()
        {
            return Query((Form form) => { return form is ResultsForm; }) as ResultsForm;
        }

        /// <summary>
        /// Loads the layout from the Concerts/ResultsForm prototype after the base hierarchy is
        /// built.
        /// </summary>
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Concerts/ResultsForm");            
        }

        /// <summary>
        /// Wires input, gathers the bound widgets into the indexed lists and arrays the other
        /// methods walk, and hides the labels, selector and main figure until result data arrives.
        /// </summary>
        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _btnLeft.pressed += _buttonHandler;
            _btnRight.pressed += _buttonHandler;            
            _btnPersonalFight.pressed += _buttonHandler;
            _btnGroupFight.pressed += _buttonHandler;
            _topList.touched += _topListTouch;
            
            // Both arrows start disabled; _updateStages and _updateStageButtons enable them once
            // the stage count is known.
            _btnLeft.SetState(ButtonWidget.State.Disabled);
            _btnRight.SetState(ButtonWidget.State.Disabled);

            _btnStage_1.pressed += _buttonHandler;
            _btnStage_2.pressed += _buttonHandler;
            _btnStage_3.pressed += _buttonHandler;
            _btnStage_4.pressed += _buttonHandler;
            _btnStage_5.pressed += _buttonHandler;

            // Buttons start blank; _updateStageButtons writes a 1-based number on each button that
            // has a stage.
            _btnStage_1.Text = "";
            _btnStage_2.Text = "";
            _btnStage_3.Text = "";
            _btnStage_4.Text = "";
            _btnStage_5.Text = "";

            _stageButtons.Add(_btnStage_1);
            _stageButtons.Add(_btnStage_2);
            _stageButtons.Add(_btnStage_3);
            _stageButtons.Add(_btnStage_4);
            _stageButtons.Add(_btnStage_5);

            _topListWidgets.Add(_slotPlayer_1);
            _topListWidgets.Add(_slotPlayer_2);
            _topListWidgets.Add(_slotPlayer_3);
            _topListWidgets.Add(_slotPlayer_4);
            _topListWidgets.Add(_slotPlayer_5);

            _stageLeftPlayerNoms[0] = _nomPersonalLeft_0;
            _stageLeftPlayerNoms[1] = _nomPersonalLeft_1;
            _stageLeftPlayerNoms[2] = _nomPersonalLeft_2;
            _stageRightPlayerNoms[0] = _nomPersonalRight_0;
            _stageRightPlayerNoms[1] = _nomPersonalRight_1;
            _stageRightPlayerNoms[2] = _nomPersonalRight_2;

            _stageLeftGroupNoms[0] = _nomGroupLeft_0;
            _stageLeftGroupNoms[1] = _nomGroupLeft_1;
            _stageLeftGroupNoms[2] = _nomGroupLeft_2;
            _stageRightGroupNoms[0] = _nomGroupRight_0;
            _stageRightGroupNoms[1] = _nomGroupRight_1;
            _stageRightGroupNoms[2] = _nomGroupRight_2;

            _lblPlayerName.Visible = false;
            _lblPlayerPlace.Visible = false;
            _lblGroupName.Visible = false;
            _imgSlotSelector.Visible = false;

            _groupAnims[0] = _groupAnim_0;
            _groupAnims[1] = _groupAnim_1;
            _groupAnims[2] = _groupAnim_2;

            // The main figure's view is the bounding box of its anims child, grown by Inflate(0,
            // 50) and then shifted by (-20, -40).
            Geom2d.Rect rect = _heroAnim.HeroObject.GetChildBBox("anims");
            rect.Inflate(0, 50.0f);
            rect.Offset(-20.0f, -40.0f);

            _heroAnim.ViewRect = rect;
            _heroAnim.Visible = false;

            _groupAnim_0.ViewRect = _groupAnim_0.HeroObject.GetChildBBox("anims");
            _groupAnim_1.ViewRect = _groupAnim_1.HeroObject.GetChildBBox("anims");
            _groupAnim_2.ViewRect = _groupAnim_2.HeroObject.GetChildBBox("anims");
            // A colour shift of 0.3 on red, green and blue and 0 on alpha goes to the second and
            // third group figures only; the first keeps its colours.
            ColorTransform filter = ColorTransform.VoidTransform;
            filter.Shift = new Color(0.3f, 0.3f, 0.3f, 0f);
            _groupAnim_1.HeroObject.ApplyColorEffect(filter, 0.0f, 0.0f);
            _groupAnim_2.HeroObject.ApplyColorEffect(filter, 0.0f, 0.0f);

            // The noms list is created once here; _initTopListInternal clears and refills it
            // rather than replacing it.
            _heroStats = new HeroStatsData();
            _heroStats.winGrandPrix = false;
            _heroStats.noms = new List<ConcertNominationData>();

            SoundManager.PlayAmbientSound(SoundManager.AmbientType.Tournament);
        }

        /// <summary>
        /// Opens results with no chosen hero: heroId, topListHeroId and initialStage are all -1, so
        /// one query is sent and every response runs the full update.
        /// </summary>
        public static ResultsForm show(int concertId, bool firstView)
        {
            return show(concertId, firstView, -1, -1, -1);
        }

        /// <summary>
        /// Returns null for a concertId of 0 or below without opening anything; otherwise reuses
        /// the open form or spawns one and sends the queries, and the form fills in later through
        /// init.
        /// </summary>
        public static ResultsForm show(int concertId, bool firstView, int heroId, int topListHeroId, int initialStage)
        {
            if (concertId <= 0)
            {
                return null;
            }

            ResultsForm resultsForm = Instance();

            if (resultsForm == null)
            {
                resultsForm = Widget.Spawn<ResultsForm>();
            }

            // Stored before any query so the first full update selects this stage.
            resultsForm._initialSelectedStage = initialStage;

            ConcertData concertData = GameData.getConcert(concertId);
            
            // если данные о конкурсе не были загружены заранее, требуем полную инфу
            bool fullConcertInfo = (concertData == null || !concertData.res.isInited());

            // если есть hero id топ-листа, значит хотим сразу это загрузить
            if (topListHeroId > 0 && heroId > 0 && topListHeroId != heroId)
            {
                // When the top list should come from another hero's result, that hero is queried
                // first with the firstView and full-info flags, which are then cleared so the
                // second query, for heroId, asks for neither. Example: topListHeroId 7 and heroId
                // 12 send a query for 7 with the flags, then one for 12 without them.
                SendRequest(concertId, topListHeroId, firstView, fullConcertInfo);

                if (firstView)
                    firstView = false;

                if (fullConcertInfo)
                    fullConcertInfo = false;
            }

            SendRequest(concertId, heroId, firstView, fullConcertInfo);
            resultsForm._firstUpdateHeroId = heroId; // сразу прогружать стадии только для этого героя

            return resultsForm;
        }

        /// <summary>
        /// Builds the concert.res query; heroId goes into resultHeroId and firstView into
        /// firstPlace.
        /// </summary>
        public static void SendRequest(int concertId, int heroId, bool firstView, bool fullConcertInfo)
        {
            var protoData = new ConcertResultRequestProtocolModel();
            protoData.concertId = concertId;
            protoData.resultHeroId = heroId;
            protoData.firstPlace = firstView;
            protoData.fullConcertInfo = fullConcertInfo;

            NetworkClient.SendQuery("concert.res", protoData, true, 30.0);
        }

        /// <summary>
        /// Entry point for arriving concert data; the data is dropped when no form is open or the
        /// form is not in the Constructed age.
        /// </summary>
        public static void init(ConcertData data)
        {
            ResultsForm resultsForm = Instance();

            if (resultsForm != null && resultsForm.GetAge() == Widget.Age.Constructed)
            {
                resultsForm._init(data);
            }
        }

        /// <summary>
        /// Applies one response: time, top list and zeppelin always; slot selection, hero stats,
        /// prizes and stages only when updateAll holds, and only then does input open.
        /// </summary>
        private void _init(ConcertData data)
        {
            _data = data;

            bool updateAll = true;

            // While a hero is awaited, responses for other heroes, such as the top-list hero
            // queried first by show, get only the partial refresh; the matching response clears
            // the wait so later responses update fully. Example: awaited 12 and res.hid 7 give a
            // partial refresh, then res.hid 12 a full one.
            if (_firstUpdateHeroId > 0)
            {
                updateAll = _firstUpdateHeroId == _data.res.hid;
                if (updateAll)
                {
                    _firstUpdateHeroId = -1;
                }
            }

            _initConcertTime(data.stm);
            _initTopList(_data.res);
            _initZepp();

            if (updateAll)
            {
                _trySelectSlot(_selectedSlot);
                _updateHeroStats();
                _updateStages();
                _inited = true;
            }
        }

        /// <summary>
        /// time is in seconds and serverTimeL in milliseconds, so time is scaled by 1000 before
        /// subtracting. Example: serverTimeL 5,000,000 and time 4,400 give 600,000 ms.
        /// </summary>
        private void _initConcertTime(long time)
        {
            _lblTime.Visible = true;
            _lblTime.Format(TextHelper.MakeTimeDiff(GameCore.LogicSession.serverTimeL - time * 1000L, true, false));
        }

        /// <summary>
        /// Rebuilds the slots when needed, then places grand prix and nomination laurels in each
        /// row's widget_nominations, whose positions are nomination_0 to nomination_2.
        /// </summary>
        private void _initTopList(ConcertResultData res)
        {
            _initTopListInternal(res);

            for (int i = 0; i < _slots.Length; i++)
            {
                Widget nomWidget = null;
                TopListSlot slot = _slots[i];
                if (slot.winGrandPrix)
                {
                    // The grand prix takes the middle position 1 when the row has no nominations,
                    // and position 0 when nominations follow it.
                    int nomSlotId = 1;
                    if (slot.noms != null)
                    {
                        nomSlotId = 0;
                    }
                    nomWidget = slot.widget.FindDescendantByName("widget_nominations");
                    ConcertNominationWidget nom = nomWidget.FindDescendantByName("nomination_" + nomSlotId) as ConcertNominationWidget;
                    nom.SetData(res.gp);
                }
                if (slot.noms != null)
                {
                    // Nominations start at position 1 after a grand prix or when there is exactly
                    // one, so a lone laurel is centred; otherwise they start at 0. Examples: grand
                    // prix and two nominations fill 0, 1, 2; two nominations alone fill 0 and 1;
                    // grand prix and three nominations keep only the first two.
                    int startSlotId = 0;
                    if (slot.winGrandPrix || slot.noms.Count == 1)
                    {
                        startSlotId = 1;
                    }
                    // The j + startSlotId < 3 bound drops nominations past the third position.
                    for (int j = 0; j < slot.noms.Count && (j + startSlotId) < 3; ++j)
                    {
                        nomWidget = slot.widget.FindDescendantByName("widget_nominations");
                        ConcertNominationWidget nom = nomWidget.FindDescendantByName("nomination_" + (j + startSlotId)) as ConcertNominationWidget;
                        nom.SetData(slot.noms[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the five slots from the result's top rows when needed, then always sets the
        /// selected row and the hero stats from this result.
        /// </summary>
        private void _initTopListInternal(ConcertResultData res)
        {
            // && binds tighter than ||, so rows are rebuilt when there is no earlier result, when
            // the concert differs, or when the result is for a different hero who is the current
            // player's own hero. Results for other heroes of the same concert keep the existing
            // rows.
            if (_result == null || _result.concertId != res.concertId || _result.hid != res.hid && res.hid == GameData.hero.id)
            {
                _result = res;                
                _topListHeroId = _result.hid;
                foreach (var w in _topListWidgets)
                {
                    w.Visible = false;
                }

                List<ConcertTopRowProtocolModel> tops = res.top;
                // Only as many rows as both the widgets and the top rows allow are filled; the
                // other row widgets stay hidden.
                int minSlotsCount = Math.Min(_topListWidgets.Count, tops.Count);

                for (int i = 0; i < minSlotsCount; i++)
                {
                    ConcertTopRowProtocolModel slotData = tops[i];
                    TextWidget lbl = _topListWidgets[i].FindChildByName("label_name") as TextWidget;
                    TextWidget lblPlace = _topListWidgets[i].FindChildByName("label_place") as TextWidget;
                    _topListWidgets[i].Visible = true;

                    TopListSlot slot = new TopListSlot();
                    slot.enabled = true;
                    slot.selected = false;
                    slot.winGrandPrix = false;
                    slot.noms = null;
                    slot.widget = _topListWidgets[i];
                    slot.data = slotData;

                    // A row stands for the first member of its team.
                    int id = slot.data.team[0];
                    slot.id = id;
                    
                    // если у текущего игрока нет фб, но он среди последних игроков -> подмена на него и троеточия
                    if (res.hid == GameData.hero.id && res.pl > 5 && (i == 3 || i == 4))
                    {
                        // For the player placed below fifth, the fourth row becomes a disabled
                        // ellipsis with no widget, id or data, and the fifth row shows the
                        // player's own entry. Its label is still written because lbl was found
                        // before widget was cleared. Example: place 12 shows places 1, 2, 3, then
                        // ... and 12.
                        if (i == 3)
                        {
                            slot.name = "...";
                            slot.enabled = false;
                            slot.selected = false;
                            slot.id = -1;
                            slot.widget = null;
                            slot.data = null;
                        }
                        else if (i == 4)
                        {
                            // The fifth row uses the player's name, or in groups the group name
                            // plus the subgroup label when gsub is above 1; its data is rebuilt
                            // from the result so the place, group and team are the player's.
                            slot.name = res.name;
                            if (res.isGroup())
                            {
                                slot.name = res.gn;
                                if (res.gsub > 1)
                                {
                                    slot.name += TextManager.Singleton.ParseAndFormat("CONCERTS_SUBGROUP_LABEL", res.gsub);
                                }
                            }
                            slot.data = new ConcertTopRowProtocolModel() 
                            { 
                                position = res.pl, groupId = res.grId, subGroup = res.gsub, team = new List<int>(res.team), name = slot.name
                            };
                            slot.id = res.hid;
                        }
                    }
                    else
                    {
                        slot.name = slotData.name;
                        // Subgroup labels are added only in group results and only for subgroup
                        // numbers above 1.
                        if (res.isGroup() && slotData.subGroup != null && slotData.subGroup > 1)
                        {
                            slot.name += TextManager.Singleton.ParseAndFormat("CONCERTS_SUBGROUP_LABEL", slotData.subGroup);
                        }
                    }

                    // A nomination is added once per team member whose winnerId matches the row,
                    // so a nomination listing that winner twice is added twice.
                    foreach (var nom in res.nmns)
                    {
                        foreach (var teamMember in nom.team)
                        {
                            if (teamMember.winnerId == slot.id)
                            {
                                if (slot.noms == null)
                                {
                                    slot.noms = new List<ConcertNominationData>();
                                }
                                slot.noms.Add(nom);
                            }
                        }
                    }

                    _slots[i] = slot;
                    lbl.Text = slot.name;
                    lblPlace.Text = slot.data == null ? "" : slot.data.position.ToString();
                }
            }

            // INFO
            // по протоколу начиная с 5 места бои не приходят
            // комбинируем топ нашего места и порядок мест

            _slots[0].winGrandPrix = true;

            // Places 1 to 5 map to rows 0 to 4 and any place above 5 maps to row 4, the row
            // substituted for the player. Example: place 3 gives row 2, place 9 gives row 4. The
            // line above marks the first row as grand prix winner on every call.
            _selectedSlot = (res.pl > 5 ? 4 : (res.pl - 1));

            // stats for hero
            _heroStats.winGrandPrix = res.pl == 1;
            // Refilled from every result, even when rows were kept, so prizes follow the hero of
            // the latest result; the grand prix counts only for place 1.
            _heroStats.noms.Clear();
            foreach (var nom in res.nmns)
            {
                foreach (var teamMember in nom.team)
                {
                    if (teamMember.winnerId == res.hid)
                    {
                        _heroStats.noms.Add(nom);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns the zeppelin once; later calls find a child and do nothing. The prefab is picked
        /// by the last character of _data.zeppelin, so a value ending in 2 loads
        /// Concerts/Zeppelins/ZeppelinWidget2.
        /// </summary>
        private void _initZepp()
        {
            if (_zepp.ChildCount == 0)
            {
                string str = _data.zeppelin;
                string val = str.Substring(str.Length - 1, 1);
                string resPath = "Concerts/Zeppelins/ZeppelinWidget" + val;

                ZeppelinWidget zepp = _zepp.SpawnChild(resPath) as ZeppelinWidget;
                zepp.init(_data);
                zepp.setMode("results");
            }
        }

        /// <summary>
        /// Shows name, group and place of the hero in _data.res and requests hero data for the
        /// figures, which are drawn when GameData.getHero calls back.
        /// </summary>
        private void _updateHeroStats()
        {
            _lblPlayerName.Visible = true;
            _lblGroupName.Visible = true;
            _lblPlayerPlace.Visible = true;

            if (_data.res.isGroup())
            {
                // In group concerts the name label carries the group link and the group label is
                // rebuilt from member names as their data arrives.
                _lblPlayerName.Text = TextManager.Singleton.ParseAndFormat("CONCERTS_GROUP_LABEL", Strings.BuildGroupLink(_data.res.gn, _data.res.grId));
                _lblGroupName.Text = string.Empty;

                _groupNameStr = string.Empty;
                int counter = 0;
                // The headliner (res.hid) fills the main figure; every other member gets the next
                // group figure index, copied into index so each callback keeps its own value.
                // Example: team [4, 9, 2] with hid 9 gives 4 index 0 and 2 index 1.
                GameData.getHero(_data.res.hid, (Event evt) => { return GroupLookHandler(evt, true, -1); }, true);
                for (int i = 0; i < _data.res.team.Length; i++)
                {
                    int id = _data.res.team[i];
                    if (id != _data.res.hid)
                    {
                        int index = counter;
                        GameData.getHero(id, (Event evt) => { return GroupLookHandler(evt, false, index); }, true);
                        counter++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _groupAnims.Length; i++)
                {
                    _groupAnims[i].Visible = false;
                }

                _lblPlayerName.Text = Strings.BuildHeroLink(_data.res.name, _data.res.hid);

                // A group name of "???" leaves the group label empty instead of showing a link.
                if (_data.res.gn == "???")
                {
                    _lblGroupName.Text = "";
                }
                else
                {
                    _lblGroupName.Text = TextManager.Singleton.ParseAndFormat("CONCERTS_GROUP_LABEL", Strings.BuildGroupLink(_data.res.gn, _data.res.grId));
                }

                GameData.getHero(_data.res.hid, PlayerLookHandler, true);
            }

            _lblPlayerPlace.Text = _data.res.pl.ToString();
            // The slot index only passes the range check; the prize values come from _heroStats.
            _updatePrizes(_selectedSlot);
            return;
        }
        
        /// <summary>
        /// Draws the prize panel for the hero in _heroStats: the grand prix first when won, then
        /// nominations, with at most three shown.
        /// </summary>
        private void _updatePrizes(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= _slots.Length)
            {
                return;
            }

            // число призов
            bool gp = _heroStats.winGrandPrix;
            List<ConcertNominationData> noms = _heroStats.noms;
            // Example: grand prix and three nominations give 4, capped to 3, so the third
            // nomination is not shown, though its exp and fame still enter the totals below.
            int cnt = (gp ? 1 : 0) + (noms == null ? 0 : noms.Count);

            if (cnt > 3)
            {
                cnt = 3;
            }

            // сумма призов
            int xp = _data.proto.tourExp;
            // Fame starts at tourFame times (f + fs). Example: tourFame 2, f 3 and fs 1 give 8
            // before grand prix and nominations are added.
            int fame = _data.proto.tourFame * (_data.res.f + _data.res.fs);

            if (gp)
            {
                xp += _data.res.gp.exp;
                fame += _data.res.gp.fame;
            }

            if (noms != null)
            {
                for (int i = 0; i < noms.Count; i++)
                {
                    xp += noms[i].exp;
                    fame += noms[i].fame;
                }
            }

            // The chosen layout then gets the stage money line, written as (f + fs) x rm =
            // product; f 3, fs 2 and rm 100 show 5 x 100 = 500 with the money icon, followed by
            // the xp and fame totals.
            Widget prizeOwner = null;
            // cnt is 0 to 3 here, so one of the four layouts is chosen and prizeOwner is set.
            switch (cnt)
            {
                case 0:
                    _switchPrizes.Switch("none");
                    prizeOwner = _switchPrizes.FindDescendantByName("none");
                    break;
                case 1:
                    _switchPrizes.Switch("one");
                    prizeOwner = _switchPrizes.FindDescendantByName("one");
                    break;
                case 2:
                    _switchPrizes.Switch("two");
                    prizeOwner = _switchPrizes.FindDescendantByName("two");
                    break;
                case 3:
                    _switchPrizes.Switch("three");
                    prizeOwner = _switchPrizes.FindDescendantByName("three");
                    break;
            }

            (prizeOwner.FindDescendantByName("label_stages_prize") as HintedTextWidget).Text = (_data.res.f + _data.res.fs) + " x " + _data.rm + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY) + " = " + (_data.res.f + _data.res.fs) * _data.rm;
            (prizeOwner.FindDescendantByName("label_xp") as HintedTextWidget).Format(xp + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP));
            (prizeOwner.FindDescendantByName("label_glory") as HintedTextWidget).Format(fame + GameRender.GetCurrencyIcon(GameRender.CurrencyType.GLORY));
            (prizeOwner.FindDescendantByName("image_stages") as ImageWidget).ImageId = "textures/ConcertsResultsForm/icon_prizes/prize_stages";

            // Prize slot i uses image_prize_i and label_prize_i. Slot 0 is the grand prix when
            // won; nominations fill the remaining slots in list order.
            StringBuilder sb = new StringBuilder();
            int nomId = 0;
            for (int i = 0; i < cnt; i++)
            {
                ImageWidget image_prize = prizeOwner.FindDescendantByName("image_prize_" + i) as ImageWidget;

                if (i == 0 && gp)
                {
                    (prizeOwner.FindDescendantByName("label_prize_name_0") as HintedTextWidget).Text = TextManager.Singleton.GetText("CONCERTS_GRAND_PRIZE_NAME");
                    sb = new StringBuilder();
                    // The grand prix line lists money, then stars after " | ", then the item icon
                    // after " , ", leaving out parts that are zero.
                    if (_data.res.gp.money > 0)
                    {
                        sb.Append(_data.res.gp.money);
                        sb.Append(GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY));
                    }

                    if (_data.res.gp.stars > 0)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(" | ");
                        }
                        sb.Append(_data.res.gp.stars);
                        sb.Append(GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS));
                    }

                    // The grand prix item shows for any nonzero id; nomination items below show
                    // only for positive ids, with icon size 60.
                    if (_data.res.gp.itm != 0)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(" , ");
                        }
                        ItemProto _chestProto = GameData.getItemProto(_data.res.gp.itm);
                        sb.Append(GameRender.GetItemIcon(_chestProto));
                    }

                    (prizeOwner.FindDescendantByName("label_prize_0") as HintedTextWidget).Text = sb.ToString();
                    image_prize.ImageId = "textures/ConcertsResultsForm/icon_prizes/grandprix";
                }
                else
                {

                    // nomId counts only nominations, so after a grand prix slot 1 shows noms[0]
                    // and slot 2 shows noms[1].
                    int nomIndex = nomId;
                    string nomName = GameData.getNomination(noms[nomIndex].id).name;
                    (prizeOwner.FindDescendantByName("label_prize_name_" + i) as HintedTextWidget).Text = TextManager.Singleton.GetText(nomName);

                    sb = new StringBuilder();
                    if (noms[nomIndex].money > 0)
                    {
                        sb.Append(noms[nomIndex].money);
                        sb.Append(GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY));
                    }

                    if (noms[nomIndex].stars > 0)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(" | ");
                        }
                        sb.Append(noms[nomIndex].stars);
                        sb.Append(GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS));
                    }

                    if (noms[nomIndex].itm > 0)
                    {
                        int itmG3Id = noms[nomIndex].itm;
                        
                        if (sb.Length > 0)
                        {
                            sb.Append(" | ");
                        }
                        ItemProto _chestProto = GameData.getItemProto(itmG3Id);
                        sb.Append(GameRender.GetItemIcon(_chestProto, 60));
                    }

                    (prizeOwner.FindDescendantByName("label_prize_" + i) as HintedTextWidget).Text = sb.ToString();
                    image_prize.ImageId = "textures/ConcertsResultsForm/icon_prizes/" + GameData.getNomination(noms[nomIndex].id).resId;
                    nomId++;
                }
            }
        }

        /// <summary>
        /// Draws the player side, builds _stages, places the window and selects the starting stage;
        /// selecting it also refreshes the buttons.
        /// </summary>
        private void _updateStages()
        {
            if (_data.isGroup())
            {
                clearGroupEmblem(true);
                clearGroupEmblem(false);

                // Subgroups above 1 get their number in brackets, so group Alpha with gsub 2 shows
                // Alpha (2).
                string name = _data.res.gsub > 1 ? string.Format("{0} ({1})", _data.res.gn, _data.res.gsub) : _data.res.gn;
                GroupEmblemHandler(_data.res.emblem, true, name, _data.res.hid, _data.res.grId);
            }
            else
            {
                clearHeroPortrait(true);
                clearHeroPortrait(false);

                GameData.getHero(_data.res.hid, (Event evt) => { return HeroPortraitHandler(evt, true, _data.res.hid); }, true);
            }

            // The fs skipped stages come first, marked as wins with no fight, then one stage per
            // fight in res.fts. Example: fs 2 and three fights give five stages, 0 and 1 skipped.
            int cnt = _data.res.fs +_data.res.fts.Count;
            _stages = new StageData[cnt];

            int count = 0;
            for (int i = 0; i < _data.res.fs; i++)
            {
                _stages[count].skipped = true;
                _stages[count].win = true;
                _stages[count].fight = null;
                count++;
            }
            for (int i = 0; i < _data.res.fts.Count; i++)
            {
                _stages[count].skipped = false;                
                _stages[count].win = _data.res.fts[i].isWin();
                _stages[count].fight = _data.res.fts[i];
                count++;
            }

            // With more than five stages the window opens on the last five and the left arrow is
            // enabled. Example: eight stages start the window at 3, showing stages 4 to 8.
            if (cnt > 5)
            {
                _startVisualStageIndex = cnt - 5;
                _btnLeft.SetState(ButtonWidget.State.Normal);
            }
            else
            {
                _startVisualStageIndex = 0;
                _btnLeft.SetState(ButtonWidget.State.Disabled);
            }

            int selStage = 0;
            // A stage passed to show is selected and the window starts at it, pulled back so five
            // buttons fit but not below 0. Example: eight stages and stage 6 start the window at
            // 3. It is cleared so it applies once.
            if (_initialSelectedStage >= 0)
            {
                selStage = _initialSelectedStage;
                _startVisualStageIndex = selStage;
                if (_startVisualStageIndex + 5 > _stages.Length)
                {
                    _startVisualStageIndex = _stages.Length - 5;
                    if (_startVisualStageIndex < 0)
                        _startVisualStageIndex = 0;
                }
                _initialSelectedStage = -1;
            }
            else
            {
                // Otherwise the last stage is selected when it was won and the one before it when
                // lost, not below 0. Example: seven stages with a lost last stage select index 5.
                if (_stages[_stages.Length - 1].win)
                {
                    selStage = cnt - 1;
                }
                else
                {
                    selStage = Math.Max(0, cnt - 2);
                }
            }
            
            _selectStage(selStage);
        }

        /// <summary>
        /// Left is enabled when stages lie before the window, right when stages remain past the
        /// fifth button.
        /// </summary>
        private void _updateStageButtons()
        {
            _btnLeft.SetState(_startVisualStageIndex > 0 ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            _btnRight.SetState(_startVisualStageIndex + 5 < _stages.Length ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

            // update stage buttons
            for (int i = 0; i < _stageButtons.Count; i++)
            {
                // Example: eight stages and window start 3 label the buttons 4 to 8 and enable
                // only the left arrow.
                int index = _startVisualStageIndex + i;
                ButtonWidget button = _stageButtons[i];

                // Buttons past the last stage are disabled and blank.
                if (index > _stages.Length - 1)
                {
                    button.SetState(ButtonWidget.State.Disabled);
                    button.Text = "";
                }
                else
                {
                    StageData info = _stages[index];

                    if (index == _selectedStage)
                    {
                        button.SetState(ButtonWidget.State.Pressed, true);
                    }
                    else
                    {
                        button.SetState(ButtonWidget.State.Normal);
                    }
                    
                    button.ImageId = info.win ? BUTTON_WIN_TEXTURE_ID : BUTTON_LOSE_TEXTURE_ID;
                    button.ImageRows = 3;
                    button.Text = (index + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Rows that cannot be selected send nothing.
        /// </summary>
        private void _selectAndRequestSlot(int slotIndex)
        {
            if (!_trySelectSlot(slotIndex))
            {
                return;
            }          

            // Input stays blocked until _init runs the full update for the requested hero.
            _inited = false;
            SendRequest(_data.id, _slots[slotIndex].id, false, false);
        }

        /// <summary>
        /// Rejects indexes past the last slot and rows with no widget, which covers the ellipsis
        /// row and rows never filled. Otherwise marks only that slot selected, moves the marker to
        /// its Y and stores the index.
        /// </summary>
        private bool _trySelectSlot(int slotIndex)
        {
            if (slotIndex >= _slots.Length || _slots[slotIndex].widget == null)
            {
                return false;
            }

            bool found = false;
            for (int i = 0; i < _slots.Length; i++)
            {
                _slots[i].selected = (i == slotIndex);

                if (i == slotIndex)
                {
                    found = true;
                    _imgSlotSelector.Y = _slots[slotIndex].widget.Y;
                    _selectedSlot = slotIndex;
                }
            }
            _imgSlotSelector.Visible = found;

            return found;
        }

        /// <summary>
        /// Shows one stage: backgrounds, result panel, the opponent side for fought stages, and up
        /// to three laurels per side.
        /// </summary>
        private void _selectStage(int index)
        {
            // Indexes past the last stage, such as from a button beyond the end, are ignored.
            if (_stages == null || index >= _stages.Length)
            {
                return;
            }

            _selectedStage = index;

            StageData stage = _stages[_selectedStage];
            // Skipped stages use the win background and show the skipped panel in place of the
            // result and fight-type panels.
            _switchFightBg.Switch(stage.skipped ? "win" : (stage.win ? "win" : "lose"));
            _switchFightRes.Switch(stage.win ? "win" : "lose");

            _skippedState.Visible = stage.skipped;
            _switchFightRes.Visible = !stage.skipped;
            _switchFightType.Visible = !stage.skipped;

            // Skipped stages have no fight, so only the buttons are refreshed and the opponent
            // side and laurels are left as they are.
            if (stage.skipped)
            {
                _updateStageButtons();
                return;
            }

            // The opponent side is cleared and redrawn from the fight: an emblem in group
            // concerts, otherwise a portrait filled when its hero data arrives.
            if (_data.res.isGroup())
            {
                _switchFightType.Switch("group");

                clearGroupEmblem(false);

                string name = stage.fight.gsub > 1 ? string.Format("{0} ({1})", stage.fight.gn, stage.fight.gsub) : stage.fight.gn;
                GroupEmblemHandler(stage.fight.emblem, false, name, stage.fight.hid, stage.fight.grId);
            }
            else
            {
                _switchFightType.Switch("personal");

                clearHeroPortrait(false);

                GameData.getHero(stage.fight.hid, (Event evt) => { return HeroPortraitHandler(evt, false, stage.fight.hid); }, true);
            }

            // update stage laurels
            int playerId = _data.res.hid;
            int enemyId = stage.fight.hid;
            int leftLaurelIndex = 0;
            int rightLaurelIndex = 0;
            bool groupConcert = _data.isGroup();

            // All laurels of the concert's type are hidden first so none from the previously shown
            // stage remain.
            for (int i = 0; i < 3; i++)
            {
                if (groupConcert)
                {
                    _stageLeftGroupNoms[i].Visible = false;
                    _stageRightGroupNoms[i].Visible = false;
                }
                else
                {
                    _stageLeftPlayerNoms[i].Visible = false;
                    _stageRightPlayerNoms[i].Visible = false;
                }
            }

            // Only the last stage shows the grand prix: the first team member matching the player
            // or the opponent gives one laurel on that side, then the loop stops, so at most one
            // grand prix laurel appears.
            if (_selectedStage == _stages.Length - 1)
            {
                foreach (var nom in _data.res.gp.team)
                {
                    if (nom.winnerId == playerId)
                    {
                        if (groupConcert)
                        {
                            _stageLeftGroupNoms[leftLaurelIndex].Visible = true;
                            _stageLeftGroupNoms[leftLaurelIndex].SetData(_data.res.gp);
                        }
                        else
                        {
                            _stageLeftPlayerNoms[leftLaurelIndex].Visible = true;
                            _stageLeftPlayerNoms[leftLaurelIndex].SetData(_data.res.gp);
                        }
                        leftLaurelIndex++;
                        break;
                    }
                    else if (nom.winnerId == enemyId)
                    {
                        if (groupConcert)
                        {
                            _stageRightGroupNoms[rightLaurelIndex].Visible = true;
                            _stageRightGroupNoms[rightLaurelIndex].SetData(_data.res.gp);
                        }
                        else
                        {
                            _stageRightPlayerNoms[rightLaurelIndex].Visible = true;
                            _stageRightPlayerNoms[rightLaurelIndex].SetData(_data.res.gp);
                        }
                        rightLaurelIndex++;
                        break;
                    }
                }
            }

            // Nominations earned in this stage's battle (battleId equal to the fight id) go to the
            // player's side, up to three laurels counting any grand prix; the next loop does the
            // same for the opponent.
            foreach (var nom in _data.res.nmns)
            {
                foreach (var teamMember in nom.team)
                {
                    if (playerId == teamMember.winnerId && stage.fight.id == teamMember.battleId && leftLaurelIndex < 3)
                    {
                        if (groupConcert)
                        {
                            _stageLeftGroupNoms[leftLaurelIndex].Visible = true;
                            _stageLeftGroupNoms[leftLaurelIndex].SetData(nom);
                        }
                        else
                        {
                            _stageLeftPlayerNoms[leftLaurelIndex].Visible = true;
                            _stageLeftPlayerNoms[leftLaurelIndex].SetData(nom);
                        }
                        leftLaurelIndex++;
                    }
                }
            }

            foreach (var nom in _data.res.nmns)
            {
                foreach (var teamMember in nom.team)
                {
                    if (enemyId == teamMember.winnerId && stage.fight.id == teamMember.battleId && rightLaurelIndex < 3)
                    {
                        if (groupConcert)
                        {
                            _stageRightGroupNoms[rightLaurelIndex].Visible = true;
                            _stageRightGroupNoms[rightLaurelIndex].SetData(nom);
                        }
                        else
                        {
                            _stageRightPlayerNoms[rightLaurelIndex].Visible = true;
                            _stageRightPlayerNoms[rightLaurelIndex].SetData(nom);
                        }
                        rightLaurelIndex++;
                    }
                }
            }

            _updateStageButtons();
        }

        /// <summary>
        /// Arrows move the window by one stage; stage buttons select the window start plus their
        /// offset; the fight buttons load the selected stage's battle.
        /// </summary>
        private void _buttonHandler(ButtonWidget button)
        {
            if (!_inited)
            {
                return;
            }

            if (button == _btnLeft)
            {
                _startVisualStageIndex--;
                _updateStageButtons();
            }
            else if (button == _btnRight)
            {
                _startVisualStageIndex++;
                _updateStageButtons();
            }
            else if (button == _btnStage_1)
            {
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
            else if (button == _btnPersonalFight || button == _btnGroupFight)
            {
                BattleHandler.getBattleFromServer(_stages[_selectedStage].fight.id);
            }

        }

        /// <summary>
        /// The touch point goes to screen space and is tested against each row; enabled is checked
        /// first, so rows with no widget are never hit-tested. The first hit plays a click and
        /// requests that row.
        /// </summary>
        public void _topListTouch(TouchAreaWidget touch)
        {
            if (!_inited)
            {
                return;
            }

            Geom2d.Vector pos = LocalToScreen(touch.LastTouchPos);
            for (int i = 0; i < _slots.Length; i++)
            {
                if (_slots[i].enabled && _slots[i].widget.HitTest(pos))
                {
                    SoundManager.PlayRandomClickSound();
                    _selectAndRequestSlot(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Empties one side's portrait and name and removes their tap and hint handlers before new
        /// data is drawn.
        /// </summary>
        private void clearHeroPortrait(bool isPlayer)
        {
            HeroPortraitWidget portraitWidget = isPlayer ? _playerPortrait : _enemyPortrait;
            HintedTextWidget textWidget = isPlayer ? _playerName : _enemyName;

            portraitWidget.clear();
            portraitWidget.resetTap(null);

            textWidget.Text = string.Empty;
            textWidget.SetCustomRaizeHandler(null);
        }

        /// <summary>
        /// GameData.getHero callback; does nothing once the form is destroyed. Otherwise draws the
        /// portrait and a name link for hintId, and a tap on the portrait queries that hero's
        /// results for this concert. Returns true on every path.
        /// </summary>
        private bool HeroPortraitHandler(Event e, bool isPlayer, int hintId)
        {
            if (GetAge() == Widget.Age.Destroyed)
            {
                return true;
            }

            HeroData hero = e.owner as HeroData;

            HeroPortraitWidget portraitWidget = isPlayer ? _playerPortrait : _enemyPortrait;
            portraitWidget.setPortraitData((UnitRenderData)hero, hero.lvl);
            portraitWidget.setHeroData(hero);

            HintedTextWidget textWidget = isPlayer ? _playerName : _enemyName;
            textWidget.Text = Strings.BuildHeroLink(hero.name, hintId);

            portraitWidget.resetTap(tapped =>
            {
                SendRequest(_data.id, hintId, false, false);
            });

            return true;
        }

        /// <summary>
        /// GameData.getHero callback for the main figure in personal concerts; does nothing once
        /// the form is destroyed.
        /// </summary>
        private bool PlayerLookHandler(Event e)
        {
            if (GetAge() == Widget.Age.Destroyed)
            {
                return true;
            }

            // GameRender.customizer is shared, so it is reset before unpacking this hero and its
            // unitData is taken right after.
            UnitCustomizer customizer = GameRender.customizer;
            customizer.reset();
            customizer.unpackUnit((UnitRenderData)(e.owner as HeroData));
            _heroAnim.unitData = customizer.unitData;
            _heroAnim.updateUnitData(true);
            _heroAnim.HeroObject.playEyesAnim();
            // The main figure gets weapon t10, as the headliner does in GroupLookHandler; other
            // group members do not.
            _heroAnim.HeroObject.Weapon = "t10";
            _heroAnim.Visible = true;

            return true;
        }

        /// <summary>
        /// Callback for one group member: the headliner fills the main figure, others the group
        /// figure at groupAnimIndex. Indexes outside 0 to 2 are ignored, so members past the third
        /// are not drawn.
        /// </summary>
        private bool GroupLookHandler(Event e, bool isHeadliner, int groupAnimIndex)
        {
            if (GetAge() == Widget.Age.Destroyed)
            {
                return true;
            }

            HeroData member = e.owner as HeroData;

            HeroWidget wdg = null;
            if (isHeadliner)
            {
                wdg = _heroAnim;
            }
            else
            {
                if (groupAnimIndex < 0 || groupAnimIndex >= _groupAnims.Length)
                {
                    return true;
                }

                wdg = _groupAnims[groupAnimIndex];
            }

            wdg.Visible = true;
            // Each member's link is appended in the order the callbacks arrive, comma-separated,
            // and the whole list is truncated again to the label width each time.
            if (_groupNameStr.Length > 0)
            {
                _groupNameStr += ", ";
            }
            _groupNameStr += Strings.BuildHeroLink(member.name, member.id, member.classID);
            TextHelper.truncateTextToWidth(_groupNameStr, (int)_lblGroupName.Width, _lblGroupName);

            UnitCustomizer customizer = GameRender.customizer;
            customizer.reset();
            customizer.unpackUnit((UnitRenderData)member);
            wdg.unitData = customizer.unitData;
            wdg.updateUnitData(true);
            wdg.HeroObject.playEyesAnim();

            if (isHeadliner)
            {
                wdg.HeroObject.Weapon = "t10";
            }

            return true;
        }

        /// <summary>
        /// Removes one side's emblem drawing and tap handlers and empties its name.
        /// </summary>
        private void clearGroupEmblem(bool isPlayer)
        {
            TouchAreaWidget emblemWidget = isPlayer ? _playerGroupEmblemPlace : _enemyGroupEmblemPlace;
            HintedTextWidget textWidget = isPlayer ? _playerGroupName : _enemyGroupName;

            emblemWidget.DestroyChilds();
            emblemWidget.ClearTappedEvent();
            textWidget.Text = string.Empty;
        }

        /// <summary>
        /// Clears the side, then draws the emblem when one is given, sized to its host, and a tap
        /// queries hintId's results for this concert. The name becomes a group link truncated to
        /// the label width even without an emblem.
        /// </summary>
        private bool GroupEmblemHandler(GroupEmblemData emblem, bool isPlayer, string name, int hintId, int grId)
        {
            TouchAreaWidget emblemWidget = isPlayer ? _playerGroupEmblemPlace : _enemyGroupEmblemPlace;
            clearGroupEmblem(isPlayer);

            if (emblem != null)
            {
                GeometrySnapshot geom = ClanEmblemPhotographer.Instance.DrawImage(emblemWidget.Size, HeroClassData.getHeroStyleFromLabel(emblem.cl), emblem.fr, emblem.bg, emblem.frc, emblem.bgc);
                geom.AttachTo(emblemWidget);
                emblemWidget.tapped += (tapped) =>
                {
                    SendRequest(_data.id, hintId, false, false);
                };
            }

            HintedTextWidget textWidget = isPlayer ? _playerGroupName : _enemyGroupName;
            name = Strings.BuildGroupLink(name, grId);
            TextHelper.truncateTextToWidth(name, (int)textWidget.Width, textWidget);

            return true;
        }

        /// <summary>
        /// Saves what history needs to reopen this view: concert, result hero, top-list hero,
        /// selected stage and the current data.
        /// </summary>
        protected override History.RestoreAction Store()
        {
            int concertId = _data.id;
            int heroId = _data.res.hid;
            int topListHeroId = _topListHeroId;
            int selStage = _selectedStage;
            ConcertData cachedData = _data;

            return new History.RestoreAction(() =>
            {
                // show sends the queries and _init then runs at once on the cached data. heroId
                // was taken from that data's result, so either it matches _firstUpdateHeroId or no
                // hero is awaited, and the full update runs without waiting and reselects the
                // saved stage.
                ResultsForm form = show(concertId, false, heroId, topListHeroId, selStage);
                if (form != null && cachedData != null)
                {
                    form._init(cachedData);
                }
                return true;
            });
        }
    }
}
