/*
 * Runs one battle on screen, whether a replay or an interactive fight, from a BattleDataProvider.
 * createArenaForm spawns the form, initialises it from the provider, attaches a BattleController
 * and starts the battle. From then on the controller attaches units and weapons and raises
 * HeroesChanged and Win events back into the form. Quant advances the parallax background, weapons
 * and hit effects each tick, and draw renders them with units ordered by height. On a win,
 * showResults picks a concert, quest or regular result layout, while per-second handlers count
 * down the pause budget and the chat-share cooldown. Destroying the form clears the battle and may
 * restore the map or the previous form, and Store lets history re-show the battle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Logic;
using Common;
using Battle;
using Animations;
using Graphics;
using GameUtils;
using Geom2d;

namespace Gui
{
    /// <summary>
    /// The main form for a single battle arena. Its IFancyForm members supply no appear or conceal
    /// effect, and all battle state lives in the fields below until _clear or _OnDestroy resets it.
    /// </summary>
    public class BattleArenaForm : MainForm, IFancyForm
    {
        //types
        public const int TYPE_BATTLE = 1;
        public const int TYPE_GROUP_BATTLE = 2;
        public const int TYPE_CONCERT = 3;
        public const int TYPE_GROUP_CONCERT = 4;

        public const int TEXT_DY = 8;

        public const int STATE_VIEW = 0;
        public const int STATE_END = 1;
        public const int STATE_PLAY_GAME = 2;
        public const int BTN_SHOW = 0;
        public const int BTN_HIDE = 1;

        private const string REQ_BATTLE_RES_LOADING = "battleLoad";
        private const string REWARD_TYPE = "reward";

        /// <summary>
        /// ANCHOR_SHIFT is half of UNIT_DISTANCE, which is 175, so the two team anchors returned by
        /// unitAnchorPoint sit at -175 and +175 and are 350 arena units apart.
        /// </summary>
        private const int UNIT_DISTANCE = 350;
        private const int ANCHOR_SHIFT = UNIT_DISTANCE / 2;

        /// <summary>
        /// Arena resource ids indexed by class id, filled by the static constructor.
        /// _setBattlePlace falls back to this table when the game data has no place for the
        /// battle's arena.
        /// </summary>
        static string[] arenaIDs;
        public string arenaResID = string.Empty;

        /// <summary>
        /// ARENA_WIDTH is the width of the debug box drawn by drawDebugGrid. ARENA_DY is the
        /// vertical step between neighbouring unit places in calcPlacePoint, and is also the
        /// rightward offset of damage numbers for right-side units.
        /// </summary>
        public const int ARENA_WIDTH = 640;
        public const int ARENA_HEIGHT = 440;
        private const int ARENA_DY = 25;

        /// <summary>
        /// The position arrays below hold four slots per side, matching MAX_TEAM_SIZE.
        /// MAX_PAUSE_SECONDS is the pause budget loaded into remainingPauseSeconds when the form is
        /// constructed.
        /// </summary>
        public const int MAX_TEAM_SIZE = 4;
        public const int MAX_PAUSE_SECONDS = 60;

        //utils
        private BattleDataProvider _battle;
        /// <summary>
        /// _paused mirrors the last value passed to _togglePause. _pausedPrev is set when a pause
        /// was requested by button or by a hint tap, and it decides whether a tap during the
        /// tutorial may resume.
        /// </summary>
        private bool _paused = false;
        private bool _pausedPrev = false;
        /// <summary>
        /// _isFinished is set by setWin and reset by _clearInternal. It gates rewinding from the
        /// rewind button, sharing to chat, and PauseBattle.
        /// </summary>
        private bool _isFinished = false;
        private int _battleId;
        private int _questId;
        /// <summary>
        /// _firstView marks the first showing of a battle rather than a replay. It decides GUI
        /// locking, quest and reward popups, and the replay marker. onWin clears it, so a rewind of
        /// the same form counts as a replay.
        /// </summary>
        private bool _firstView;
        private bool _forView;
        private bool _isQuest;
		
		/// <summary>
		/// Chat-share gating. SeccionCanUse turns on when share buttons are shown. SessionLocked
		/// turns on after one share from this form. GlobalLocked is recomputed from the shared
		/// count and the time since the last share.
		/// </summary>
		private bool _isChatShareSeccionCanUse;
		private bool _isChatShareSessionLocked;
		private bool _isChatShareGlobalLocked;

        /// <summary>
        /// The share count and last share time are loaded from and saved to GameSettings. Once the
        /// count reaches the limit of 3, sharing stays locked until 300 seconds have passed since
        /// the last share.
        /// </summary>
        private int _chatShareCount = 0;
        private DateTime _lastChatShare = DateTime.MinValue;
        private static int _chatShareTimeout = 300;
        private static int _chatShareCountLimit = 3;
        
        /// <summary>
        /// Opaque data passed in at creation and handed back unchanged to
        /// BattleController.showBattle when history restores the form.
        /// </summary>
        private object _battleExtraData;

        /// <summary>
        /// Raised by setWin. _clearInternal sets it to null, so subscribers must subscribe again
        /// after every rewind or reconstruction.
        /// </summary>
        public event Action<BattleArenaForm> battleFinished;

        #region IFancyForm implementation

        /// <summary>
        /// Both IFancyForm factories return null, so no effect delegate is supplied for showing or
        /// hiding this form.
        /// </summary>
        Action<Action> IFancyForm.CreateAppearEffect()
        {
            return null;
        }

        Action<Action> IFancyForm.CreateConcealEffect()
        {
            return null;
        }

        #endregion

        public BattleDataProvider getBattleProvider()
        {
            return _battle;
        }

        public bool IsFinished
        {
            get { return _isFinished; }
        }

        public bool FirstView
        {
            get { return _firstView; }
        }

        private void _setBattleId(int battleId)
        {
            _battleId = battleId;
        }

        public int getBattleId()
        {
            return _battleId;
        }

        private void _setQuestId(int questId)
        {
            _questId = questId;
        }

        public int getQuestId()
        {
            return _questId;
        }

        private void _setViewMode(bool forView)
        {
            _forView = forView;
        }

        public bool getViewMode()
        {
            return _forView;
        }

        private void _setFirstView(bool first)
        {
            _firstView = first;
        }

        public bool IsFirstView()
        {
            return _firstView;
        }

        private void _setBattleExtraData(object battleExtraData)
        {
            _battleExtraData = battleExtraData;
        }

        public object getBattleExtraData()
        {
            return _battleExtraData;
        }

        /// <summary>
        /// Set by attachController and reset to null by deattachController. Many methods
        /// dereference it without a check, so they are only valid while a controller is attached.
        /// </summary>
        public BattleController battleController = null;

        /// <summary>
        /// Links the arena to the controller in both directions and subscribes to hero changes and
        /// the win event. Every listener added here must be removed in deattachController.
        /// </summary>
        public void attachController(BattleController controller)
        {
            battleController = controller;
            battleController.attachBattleArena(this);

            battleController.addEventListener(GameEvent.HeroesChanged, onHeroesChanged);
            battleController.addEventListener(GameEvent.Win, onWin);
        }

        /// <summary>
        /// Removes the listeners before detaching the arena and dropping the reference, so the
        /// controller holds no callbacks into a form it no longer knows.
        /// </summary>
        internal void deattachController()
        {
            battleController.removeEventListener(GameEvent.HeroesChanged, onHeroesChanged);
            battleController.removeEventListener(GameEvent.Win, onWin);
            battleController.deattachBattleArena();
            battleController = null;
        }

        /// <summary>
        /// Spawns the form and runs _creationInit in the Spawn callback, capturing its result in
        /// created. The check after Spawn relies on the callback having run by then. On success
        /// startBattle runs; otherwise the spawned form is destroyed. The return value reports
        /// initialisation success only, because startBattle can still return early without
        /// reporting it.
        /// </summary>
        public static bool createArenaForm(
            BattleController battleController,
            BattleDataProvider battle,
            int battleId,
            bool isFirst,
            bool isView,
            object battleExtraData,
            int questId)
        {
            bool created = false;
            var form = Widget.Spawn<BattleArenaForm>(
                (BattleArenaForm arena) =>
                {
                    created = arena._creationInit(battleController, battle, battleId, isFirst, isView, battleExtraData, questId);
                });

            if (created)
            {
                form.startBattle();
            }
            else
            {
                form.Destroy();
            }

            return created;
        }

        /// <summary>
        /// _init must succeed before the controller is attached, so a form built from an invalid
        /// provider never registers with the controller. It then clears the info text and hides the
        /// money reward left over from construction.
        /// </summary>
        private bool _creationInit(
            BattleController battleController,
            BattleDataProvider battle,
            int battleId,
            bool isFirst,
            bool isView,
            object battleExtraData,
            int questId
            )
        {
            if (!this._init(battle, battleId, isFirst, isView, battleExtraData, questId))
            {
                return false;
            }

            attachController(battleController);

            setBattleInfoMessage(string.Empty);
            showMoneyReward(false);

            return true;
        }

        /// <summary>
        /// Called when the controller's current heroes change. It pushes the controller's left and
        /// right heroes into the HUD views. Every handler in this form returns false.
        /// </summary>
        private bool onHeroesChanged(Logic.Event evnt)
        {
            this.setFighters(battleController.leftHero(), battleController.rightHero());
            return false;
        }

        /// <summary>
        /// The event value carries the winning team id, and 0 (the left team) counts as a left win
        /// for showResults. The order is: play the sound, tell the controller the battle is
        /// finished, switch buttons to the finished state, then build the results. Stored hero data
        /// is refreshed only when showResults returns true, which is every case except a quest
        /// battle on first view. Clearing _firstView and unlocking the GUI come last.
        /// </summary>
        private bool onWin(Logic.Event evnt)
        {
            var value = evnt as Battle.BattleUnitEvent;
            var teamId = (int)value.value;
            this._playWinOrLose(teamId);
            battleController.markBattleFinished();
            setWin(teamId);

            var resultsProcessed = showResults(teamId == 0);

            if (resultsProcessed)
            {
                GameData.storedHeroData.checkForUpdate();
            }

            _setFirstView(false);
            _UnlockGui();

            return false;
        }

        /// <summary>
        /// Plays "lose" only when the current player's hero is in the losing team, and "win"
        /// otherwise, including when the player's hero fought on neither side. For example,
        /// winTeamId 1 gives loseTeamId 0, and the left team is searched.
        /// </summary>
        private void _playWinOrLose(int winTeamId)
        {
            var isHeroInLoseTeam = false;
            var loseTeamId = winTeamId == 0 ? 1 : 0;
            isHeroInLoseTeam = checkHeroInTeam(loseTeamId) != null;
            var winLoseText = isHeroInLoseTeam ? "lose" : "win";
            Audio.SoundManager.PlaySound("sounds/" + winLoseText);
        }

        /// <summary>
        /// Returns false for an invalid provider before touching any field, so a failed creation
        /// leaves the form's battle state untouched. The OnBattleFail subscription ensures a
        /// failing battle releases the GUI lock taken in onStart.
        /// </summary>
        private bool _init(BattleDataProvider battle, int battleId, bool isFirst, bool isView, object battleExtraData, int questId)
        {
            if (!battle.IsValid)
            {
                return false;
            }

            this._setBattleId(battleId);
            this._setFirstView(isFirst);
            this._setViewMode(isView);
            this._setQuestId(questId);
            this._setBattleExtraData(battleExtraData);

            _battle = battle;
            _battle.Control.OnBattleFail += new Action(this._UnlockGui);

            this._setBattlePlace();

            return true;
        }

        /// <summary>
        /// Uses the resource id of the game-data place when one exists with a non-zero id.
        /// Otherwise it takes the class id of the first right-team hero whose ClassID is not 0. If
        /// there are no heroes the id stays 0, which gives the first entry. The class id must fall
        /// within the five entries of arenaIDs.
        /// </summary>
        private void _setBattlePlace()
        {
            // Проверяем, информация о месте боя может быть в гаме
            var place = GameData.getBattlePlace(_battle.ArenaId);
            if (place != null && place.id != 0)
            {
                this.arenaResID = place.resId;
            }
            else
            {
                // Вычисляем по восьмерке
                var classId = 0;
                foreach (var unit in _battle.UnitProvider.TeamUnits(BattleSerializer.BattleSerializer.TEAM_RIGHT))
                {
                    if (unit.isHero() && classId == 0)
                    {
                        classId = (unit as BattleSerializer.HeroSerializer).ClassID;
                    }
                }

                this.arenaResID = arenaIDs[classId];
            }
        }

        /// <summary>
        /// Chooses the names for the start animation. Single battles use the first fighter of each
        /// team. Group concerts use the team names. Group battles that are not concerts pass two
        /// empty strings. Nothing happens once _startEffect has been dropped by _OnDestroy.
        /// </summary>
        private void _initStartEffect()
        {
            var leftName = string.Empty;
            var rightName = string.Empty;
            if (_startEffect != null)
            {
                if (_battle.IsGroup == 0)
                {
                    foreach (var unit in _battle.UnitProvider.TeamUnits(BattleSerializer.BattleSerializer.TEAM_LEFT))
                    {
                        if (unit != null && unit.isFighter())
                        {
                            leftName = unit.Name;
                            break;
                        }
                    }
                    foreach (var unit in _battle.UnitProvider.TeamUnits(BattleSerializer.BattleSerializer.TEAM_RIGHT))
                    {
                        if (unit != null && unit.isFighter())
                        {
                            rightName = unit.Name;
                            break;
                        }
                    }
                }
                else if (_battle.IsConcert != 0)
                {
                    leftName = _battle.TeamName(BattleSerializer.BattleSerializer.TEAM_LEFT);
                    rightName = _battle.TeamName(BattleSerializer.BattleSerializer.TEAM_RIGHT);
                }

                _startEffect.setNames(leftName, rightName);
            }
        }

        /// <summary>
        /// bDestroy false, used by rewind, resets the visuals and the controller but keeps the
        /// provider and controller for a restart. bDestroy true also releases them. If the form was
        /// stored in history, a running battle is fast-completed and the provider is not cleared,
        /// because the history restore action reuses the same provider.
        /// </summary>
        private void _clear(bool bDestroy)
        {
            _clearInternal();
            if (battleController != null)
            {
                if (_formStored && _battle != null && bDestroy && battleController.IsInBattle())
                {
                    _battle.CompleteAllCommands();
                }

                battleController.clear();
            }

            if (bDestroy)
            {
                if (_battle != null)
                {
                    if (!_formStored)
                    {
                        _battle.Clear();
                    }

                    _battle = null;
                }

                if (battleController != null)
                {
                    this.deattachController();
                }
            }
        }

        /// <summary>
        /// Returns quietly when there is no provider or when either team has no first unit, leaving
        /// the arena empty. Concert battles only get team names in group mode. Other battles always
        /// look up a quest title, but setBattleType shows it only when the provider's IsQuest is
        /// non-zero. initBattleData receives the start effect so the controller can drive the intro
        /// animation.
        /// </summary>
        public void startBattle()
        {
            if (_battle == null)
            {
                return;
            }

            if (_battle.UnitProvider.FirstInTeam(BattleSerializer.BattleSerializer.TEAM_LEFT) == null ||
                _battle.UnitProvider.FirstInTeam(BattleSerializer.BattleSerializer.TEAM_RIGHT) == null)
            {
                return;
            }

            if (_battle.IsConcert != 0)
            {
                this.setBattleType(_battle.IsGroup != 0 ? TYPE_GROUP_CONCERT : TYPE_CONCERT);
                if (_battle.IsGroup != 0)
                {
                    setTeamNames();
                }
            }
            else
            {
                var questName = TextManager.Singleton.GetText(QuestPrototype.getBattleQuestTagName(_battle.QuestId));
                this.setBattleType(_battle.IsGroup != 0 ? TYPE_GROUP_BATTLE : TYPE_BATTLE, !(_battle.IsQuest == 0), questName);
            }

            if (!battleController.initBattleData(_battle, _startEffect))
            {
                return;
            }
        }

        /// <summary>
        /// Passes each side's team name and sub-group number to its team view. A side whose view
        /// has not been spawned yet is skipped.
        /// </summary>
        private void setTeamNames()
        {
            var leftName = _battle.TeamName(BattleSerializer.BattleSerializer.TEAM_LEFT);
            var rightName = _battle.TeamName(BattleSerializer.BattleSerializer.TEAM_RIGHT);
            var leftSubTeam = _battle.TeamSubGroup(BattleSerializer.BattleSerializer.TEAM_LEFT);
            var rightSubTeam = _battle.TeamSubGroup(BattleSerializer.BattleSerializer.TEAM_RIGHT);
            if (_leftTeamView != null)
            {
                _leftTeamView.setGroupName(leftName, leftSubTeam);
            }
            if (_rightTeamView != null)
            {
                _rightTeamView.setGroupName(rightName, rightSubTeam);
            }
        }

        /// <summary>
        /// Builds the tournament caption: the tournament name, a line break tag, then a round text.
        /// Levels above 64 use the BATTLE_CONCERT_PLACE_BIG text. Otherwise level-1 is halved until
        /// it is 1 or less, and two is raised to the number of halvings. For example, levels 1 and
        /// 2 give 1, shown as the final; 3 and 4 give 2; 5 gives 4; 64 gives 32.
        /// </summary>
        public void showConcertInfo()
        {
            if (_battle != null)
            {
                this.showShareButtons();
                var palceText = TextManager.Singleton.GetText(Tournament.getTournamentTagName(_battle.ConcertPrototypeId));
                palceText = TextManager.Singleton.ParseAndFormat("BATTLE_CONCERT_NAME_TEXT", palceText);
                string levelText;
                int level = _battle.ConcertLevel;
                if (level > 64)
                {
                    levelText = TextManager.Singleton.GetText("BATTLE_CONCERT_PLACE_BIG");
                }
                else
                {
                    int next_level = 0;
                    level--;
                    while (level > 1)
                    {
                        next_level++;
                        level /= 2;
                    }
                    level = (int)Math.Pow(2, next_level);
                    if (level == 1)
                    {
                        levelText = TextManager.Singleton.GetText("BATTLE_CONCERT_FINAL");
                    }
                    else
                    {
                        levelText = TextManager.Singleton.ParseAndFormat("BATTLE_CONCERT_PLACE_TEXT", level);
                    }
                }

                palceText = palceText + "<br=16>" + levelText;

                this.setBattleInfoMessage(palceText);
            }
        }

        /// <summary>
        /// Returns the statistic of the first hero in the winning team with non-zero experience, or
        /// null when there is none.
        /// </summary>
        private BattleSerializer.StatisticSerializer findWinStatistic()
        {
            foreach (var unit in _battle.UnitProvider.TeamUnits(_battle.Winner))
            {
                if (unit != null && unit.isHero())
                {
                    var stat = unit.Statistic;
                    if (stat.Exp != 0)
                    {
                        return stat;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the current player's hero in a team by comparing Hid with GameData.hero.id. It
        /// returns null when no player hero is loaded or the team does not contain it.
        /// </summary>
        private BattleSerializer.HeroSerializer checkHeroInTeam(int teamId)
        {
            if (GameData.hero != null)
            {
                foreach (var unit in _battle.UnitProvider.TeamUnits(teamId))
                {
                    if (unit.isHero())
                    {
                        var hero = unit as BattleSerializer.HeroSerializer;
                        if (hero != null && hero.Hid == GameData.hero.id)
                        {
                            return hero;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// For quest battles, returns the last hero found in the left team, since every hero match
        /// overwrites the previous one. It returns null for non-quest battles or when there is no
        /// provider.
        /// </summary>
        private BattleSerializer.HeroSerializer getQuestOwner()
        {
            BattleSerializer.HeroSerializer hero = null;
            if (_battle != null && _battle.IsQuest != 0)
            {
                foreach (var unit in _battle.UnitProvider.TeamUnits(BattleSerializer.BattleSerializer.TEAM_LEFT))
                {
                    if (unit.isHero())
                    {
                        hero = unit as BattleSerializer.HeroSerializer;
                    }
                }
            }
            return hero;
        }

        /// <summary>
        /// The winner label depends on the battle kind. Group concerts use the team name plus a
        /// sub-group suffix when the sub-group is non-zero. Single concerts use the first winner's
        /// name. Quest battles use the last left hero, and only when the left side won; otherwise
        /// the label is empty. All other battles use the first winner's name. When that unit's Type
        /// is 3, it is read as an NPCSerializer, and its name comes from NameId when non-zero, or
        /// else from the NPC prototype; if the prototype is not found, the unit name is kept.
        /// </summary>
        private string getBattleWinnerName()
        {
            string winnerName = string.Empty;
            if (_battle != null)
            {
                if (_battle.IsConcert != 0)
                {
                    if (_battle.IsGroup != 0)
                    {
                        winnerName = _battle.TeamName(_battle.Winner);
                        int subTeam = _battle.TeamSubGroup(_battle.Winner);
                        if (subTeam != 0)
                        {
                            winnerName += " (" + TextManager.Singleton.GetText("BATTLE_SUB_GROUP") + " " + subTeam + ")";
                        }
                    }
                    else
                    {
                        winnerName = _battle.UnitProvider.FirstInTeam(_battle.Winner).Name;
                    }
                }
                else if (_battle.IsQuest != 0)
                {
                    if (_battle.Winner == BattleSerializer.BattleSerializer.TEAM_LEFT)
                    {
                        BattleSerializer.HeroSerializer hero = null;
                        foreach (var unit in _battle.UnitProvider.TeamUnits(_battle.Winner))
                        {
                            if (unit.isHero())
                            {
                                hero = unit as BattleSerializer.HeroSerializer;
                            }
                        }
                        if (hero != null)
                        {
                            winnerName = hero.Name;
                        }
                    }
                }
                else
                {
                    var unit = _battle.UnitProvider.FirstInTeam(_battle.Winner);
                    winnerName = unit.Name;
                    if (unit.Type == 3)
                    {
                        var npc = unit as BattleSerializer.NPCSerializer;
                        var npcProto = GameData.getNpc(npc.ProtoId);
                        if (npcProto != null)
                        {
                            if (npc.NameId != 0)
                            {
                                winnerName = GameData.getNpcName(npc.NameId);
                            }
                            else
                            {
                                winnerName = npcProto.name;
                            }
                        }
                    }
                }
            }
            return winnerName;
        }

        /// <summary>
        /// Link resolver for the defeat popups. When the link opens another screen, _needStoreForm
        /// is cleared so Store returns null and this battle is not pushed into history behind the
        /// new screen.
        /// </summary>
        private bool _battleFailLinkOpen(Strings.OpenFormLink link)
        {
            var opened = Strings.LinkOpen(link);

            if (opened)
            {
                _needStoreForm = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the winner banner, then fills the layout for the battle kind. Concerts show
        /// tournament info without the reward block. Quests show the quest result screen on first
        /// view and the quest reward or the info text. Other battles show the money and coins line,
        /// the player's reward, side reward panels, and a fail popup on a first-view loss. Returns
        /// false only for quest battles on first view, which tells onWin not to refresh stored hero
        /// data.
        /// </summary>
        public bool showResults(bool leftWin)
        {
            var bProcess = true;

            var winnerName = getBattleWinnerName();
            _winMessageUsername.Text = winnerName + "!";
            _winMessage.Visible = true;
            _winReward.Visible = true;
            _winInfoText.Visible = false;
            _battle_info_text.Visible = false;

            _statistics.Visible = false;

            if (_battle != null)
            {
                if (_battle.IsConcert != 0)
                {
                    this.showConcertInfo();
                    _winReward.Visible = false;
                }
                else if (_isQuest)
                {
                    if (_firstView)
                    {
                        // On a first-view quest, the result screen takes over reporting. A loss
                        // also routes its links through _battleFailLinkOpen so the battle can be
                        // kept out of history.
                        var questForm = QuestResultScreen.Show(leftWin);
                        if (!leftWin)
                        {
                            questForm.SetLinkResolverHandler(_battleFailLinkOpen);
                        }
                        bProcess = false;
                    }

                    BattleSerializer.HeroSerializer hero = this.getQuestOwner();
                    string GoodOrBad = "BATTLE_QUEST_" + (leftWin ? "WIN" : "LOSE");
                    if (hero != null)
                    {
                        winnerName = hero.Name;
                        if (hero.Sex == 1)
                        {
                            GoodOrBad += "_GIRL";
                        }
                    }

                    // A quest win prints the provider's reward both in the banner and on the left
                    // reward panel. A loss hides the banner and moves the battle info text into
                    // the win info label.
                    if (leftWin)
                    {
                        //print reward
                        var rewardData = new RewardData();
                        rewardData.fromSerializer(_battle.Reward);
                        this.setWinMessageReward(null, rewardData);
                        this.setRewardLeftStat(rewardData.exp, rewardData.fame, rewardData.inf);
                        this.showRewardLeft(true);
                    }
                    else
                    {
                        this.hideWinMessage();
                        _winInfoText.Visible = true;
                        _winInfoText.Text = _battle_info_text.Text;
                    }

                    this.showShareButtons();
                }
                else
                {
                    if (_battle != null)
                    {
                        // With two teams numbered 0 and 1, the losing team is the other index: a
                        // winner of 1 gives (1+1)%2 = 0, and a winner of 0 gives 1.
                        int losingTeam = (_battle.Winner + 1) % 2;
                        BattleSerializer.UnitSerializer unit_left = null;
                        string left_name = string.Empty;
                        string right_name = string.Empty;

                        foreach (var unit in _battle.UnitProvider.TeamUnits(_battle.Winner))
                        {
                            if (unit.isHero())
                            {
                                if (!string.IsNullOrEmpty(left_name))
                                {
                                    left_name += (", ");
                                }

                                left_name += unit.Name;
                                if (unit_left == null)
                                {
                                    unit_left = unit;
                                }
                            }
                        }

                        foreach (var unit in _battle.UnitProvider.TeamUnits(losingTeam))
                        {
                            if (unit.isHero())
                            {
                                if (!string.IsNullOrEmpty(right_name))
                                {
                                    right_name += ", ";
                                }
                                right_name += unit.Name;
                            }
                        }


                        // The money line uses the first winning hero's Money and the battle's
                        // WarCoins. Stars and score are passed as 0 so they are omitted. The money
                        // reward widget is hidden when both amounts are 0, because the resulting
                        // string is empty.
                        if (unit_left != null)
                        {
                            if (unit_left.Statistic != null)
                            {
                                var res = GetMoneyStarsScoreItem(unit_left.Statistic.Money, 0, 0, (int)this._battle.WarCoins);
                                this.setRewardText(res);
                                this.showMoneyReward(!string.IsNullOrEmpty(res));
                            }
                        }

                        //hero win
                        var heroWin = checkHeroInTeam(_battle.Winner);
                        bool isHeroWin = false;
                        bool isHeroLost = false;
                        if (heroWin != null)
                        {
                            // если герой победил, то выводим принт с наградой
                            var rewardData = new RewardData();
                            rewardData.fromSerializer(_battle.Reward);
                            this.setWinMessageReward(heroWin.Statistic, rewardData);

                            isHeroWin = true;
                            isHeroLost = _battle.Winner == BattleSerializer.BattleSerializer.TEAM_LEFT;

                            if (this._firstView)
                            {
                                var effectForm = RewardEffectsForm.ShowRewardEffects();
                                effectForm.SetReward(RewardData.CombineReward(rewardData, heroWin.Statistic, (int)_battle.WarCoins));
                            }
                        }
                        else
                        {
                            // поражение
                            _winReward.Visible = false;

                            // On a loss seen for the first time, the effects popup gets no reward
                            // data and, where the player's hero is on the losing side, that hero's
                            // statistic.
                            if (_firstView)
                            {
                                var prevHero = checkHeroInTeam(losingTeam);
                                var effectForm = RewardEffectsForm.ShowRewardEffects();
                                effectForm.SetReward(RewardData.CombineReward((RewardData)null, prevHero != null ? prevHero.Statistic : null, 0));
                            }
                        }

                        this.showShareButtons();
                        // Worked cases for the side reward panels. If the player's hero won on the
                        // left, only the right panel shows. If it won on the right, only the left
                        // panel shows. If it was not among the winners, both panels show.
                        this.showRewardLeft(!isHeroWin || !isHeroLost);
                        this.showRewardRight(!isHeroWin || isHeroLost);

                        var team0Unit = _battle.UnitProvider.FirstInTeam(BattleSerializer.BattleSerializer.TEAM_LEFT);
                        var team1Unit = _battle.UnitProvider.FirstInTeam(BattleSerializer.BattleSerializer.TEAM_RIGHT);
                        if (team0Unit != null && team0Unit.Statistic != null)
                        {
                            this.setRewardLeftStat(team0Unit.Statistic);
                        }

                        if (team1Unit != null && team1Unit.Statistic != null)
                        {                            
                            this.setRewardRightStat(team1Unit.Statistic);
                        }
                    }

                    if (_firstView && !leftWin)
                    {
                        var infoForm = BattleFailInfoForm.Show();
                        infoForm.SetLinkResolverHandler(_battleFailLinkOpen);
                    }
                }
            }

            animateWinMessage();

            return bProcess;
        }

        /// <summary>
        /// Overload chain: the type alone means a non-quest battle with no quest name.
        /// </summary>
        public void setBattleType(int type)
        {
            this.setBattleType(type, false);
        }
        
        public void setBattleType(int type, bool isQuest)
        {
            this.setBattleType(type, isQuest, string.Empty);
        }
        
        /// <summary>
        /// Records the quest flag and, for quests, shows the formatted quest title as the info
        /// message. The switch spawns a team view for each side. Group battles fall back to the
        /// single layout for a side with exactly one fighter. An unknown type spawns no team views,
        /// and later calls such as setLeftActiveUnit need them.
        /// </summary>
        public void setBattleType(int type, bool isQuest, string questName)
        {
            _isQuest = isQuest;
            if (_isQuest)
            {
                var resultQuestName = TextManager.Singleton.ParseAndFormat("BATTLE_QUEST_TEXT", questName);
                this.setBattleInfoMessage(resultQuestName);
            }
            switch (type)
            {
                case TYPE_BATTLE:
                    this.setLeftBattleType(TeamViewWidget.TeamType.TYPE_SINGLE);
                    this.setRightBattleType(TeamViewWidget.TeamType.TYPE_SINGLE);
                    break;
                case TYPE_GROUP_BATTLE:
                    if (getTeamMembersCount(BattleSerializer.BattleSerializer.TEAM_LEFT) == 1)
                    {
                        this.setLeftBattleType(TeamViewWidget.TeamType.TYPE_SINGLE);
                    }
                    else
                    {
                        this.setLeftBattleType(TeamViewWidget.TeamType.TYPE_GROUP);
                    }
                    if (getTeamMembersCount(BattleSerializer.BattleSerializer.TEAM_RIGHT) == 1)
                    {
                        this.setRightBattleType(TeamViewWidget.TeamType.TYPE_SINGLE);
                    }
                    else
                    {
                        this.setRightBattleType(TeamViewWidget.TeamType.TYPE_GROUP);
                    }
                    break;
                case TYPE_CONCERT:
                    this.setLeftBattleType(TeamViewWidget.TeamType.TYPE_SINGLE);
                    this.setRightBattleType(TeamViewWidget.TeamType.TYPE_SINGLE);
                    break;
                case TYPE_GROUP_CONCERT:
                    this.setLeftBattleType(TeamViewWidget.TeamType.TYPE_GROUP_CONCERT);
                    this.setRightBattleType(TeamViewWidget.TeamType.TYPE_GROUP_CONCERT);
                    break;
            }
        }
        
        /// <summary>
        /// Counts only units reporting isFighter, so non-fighting units in a team do not turn a
        /// single layout into a group layout.
        /// </summary>
        private int getTeamMembersCount(int teamId)
        {
            var count = 0;
            foreach (var unit in _battle.UnitProvider.TeamUnits(teamId))
            {
                if (unit.isFighter())
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A null side is left unchanged. Item buffs are refreshed only when the unit's serializer
        /// is a HeroSerializer, so non-hero fighters keep whatever buffs the widget already shows.
        /// </summary>
        private void setFighters(BattleUnit left, BattleUnit right)
        {
            if (left != null)
            {
                this.setLeftViewUnit(left);
                this.setLeftActiveUnit(left);
                var leftHero = left.getSerializer() as BattleSerializer.HeroSerializer;
                if (leftHero != null)
                {
                    this.SetLeftBuffs(leftHero.BattleBuffs);
                }
            }

            if (right != null)
            {
                this.setRightViewUnit(right);
                this.setRightActiveUnit(right);
                var rightHero = right.getSerializer() as BattleSerializer.HeroSerializer;
                if (rightHero != null)
                {
                    this.SetRightBuffs(rightHero.BattleBuffs);
                }
            }
        }

        /// <summary>
        /// Clears the arena without destroying it, so the provider and controller survive, then
        /// replays from the start. _firstView was cleared by onWin, so the replay does not lock the
        /// GUI or show first-view popups.
        /// </summary>
        public void rewindBattle()
        {
            this._clear(false);
            this.startBattle();
        }

        /// <summary>
        /// Locking disables chat links and the close button and turns off escape by tap and by key.
        /// onStart takes the lock on first view, and onWin, the battle-fail callback and _OnDestroy
        /// release it.
        /// </summary>
        private void _LockGui()
        {
            ChatForm.EnableLinks(false);
            Lock(true);
        }

        private void _UnlockGui()
        {
            ChatForm.EnableLinks(true);
            Lock(false);
        }

        /// <summary>
        /// Joins the non-zero amounts in the fixed order money, stars, score, coins, each followed
        /// by its currency icon, with three spaces between entries. For example, money 0, stars 0,
        /// score 0 and coins 5 give "5" plus the war point icon. All zeros give an empty string.
        /// </summary>
        public static string GetMoneyStarsScoreItem(int money, int stars, int score, int coins)
        {
            string res = string.Empty;

            if (money != 0)
            {
                res += GameRender.FormatAsMoney(money);
                res += GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, GameRender.IconSize.BIG);
            }

            if (stars != 0)
            {
                if (!string.IsNullOrEmpty(res))
                {
                    res += "   ";
                }

                res += stars.ToString();
                res += GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
            }

            if (score != 0)
            {
                if (!string.IsNullOrEmpty(res))
                {
                    res += "   ";
                }

                res += score.ToString();
                res += GameRender.GetCurrencyIcon(GameRender.CurrencyType.ADS1);
            }

            if (coins != 0)
            {
                if (!string.IsNullOrEmpty(res))
                {
                    res += "   ";
                }

                res += coins.ToString();
                res += GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, GameRender.IconSize.BIG);
            }

            return res;
        }

        /// <summary>
        /// Prefers a battle test session when one exists and falls back to the core game session
        /// otherwise.
        /// </summary>
        public static LogicSession getLogicSession()
        {
            var ls = BattleTest.getSession();
            if (ls == null)
            {
                ls = GameCore.LogicSession;
            }
            return ls;
        }

        public Animations.ParalaxBack BattleBack
        {
            get
            {
                return _paralaxBack;
            }
        }

        public BattleEffectsSet battleEffects
        {
            get
            {
                return _battleEffects;
            }
        }

        /// <summary>
        /// Null-tolerant visibility setter, used for widgets the form treats as optional.
        /// </summary>
        static private void TrySetVisibility(Widget widget, bool visible)
        {
            if (widget != null)
            {
                widget.Visible = visible;
            }
        }

        /// <summary>
        /// Fields tagged BindWidget name the proto widgets they stand for. Several are null-checked
        /// before use, so code here tolerates some of them being absent.
        /// </summary>
        [BindWidget("battle_center")]
        private Widget _centerWidget;

        [BindWidget("hpbar1")]
        private BattleHpBarWidget _leftHpBarWidget;

        [BindWidget("hpbar2")]
        private BattleHpBarWidget _rightHpBarWidget;

        [BindWidget("manabar1")]
        private BattleMpBarWidget _leftManaBarWidget;

        [BindWidget("manabar2")]
        private BattleMpBarWidget _rightManaBarWidget;

        [BindWidget("items_left")]
        private BattleItemsSlotWidget _leftItemsWidget;

        [BindWidget("items_right")]
        private BattleItemsSlotWidget _rightItemsWidget;

        [BindWidget("buffs_left")]
        private BattleBuffsSlotWidget _leftBuffsWidget;

        [BindWidget("buffs_right")]
        private BattleBuffsSlotWidget _rightBuffsWidget;

        [BindWidget("item_buffs_left")]
        private BattleItemBuffsSlotWidget _leftItemBuffsWidget;

        [BindWidget("item_buffs_right")]
        private BattleItemBuffsSlotWidget _rightItemBuffsWidget;

        [BindWidget("ability_left")]
        private BattleAbilityWidget _leftAbilityWidget;

        [BindWidget("ability_right")]
        private BattleAbilityWidget _rightAbilityWidget;

        /// <summary>
        /// The stats containers are bound widgets, while the team views inside them are spawned per
        /// battle by setLeftBattleType and setRightBattleType and destroyed again in
        /// _clearInternal.
        /// </summary>
        [BindWidget("stats1")]
        private Widget _stats1;
        private TeamViewWidget _leftTeamView;

        [BindWidget("stats2")]
        private Widget _stats2;
        private TeamViewWidget _rightTeamView;

		[BindWidget("button_share_chat")]
		private ButtonWidget _buttonShareChat;
		
		[BindWidget("timeout_share_chat")]
		private TextWidget _timeoutShareChat;
        
        [BindWidget("button_rewind")]
        private ButtonWidget _buttonRewind;

        [BindWidget("button_exit")]
        private ButtonWidget _buttonExit;

        [BindWidget("button_auto")]
        private ButtonWidget _buttonAuto;

        [BindWidget("button_play")]
        private ButtonWidget _buttonPlay;
        [BindWidget("button_pause")]
        private ButtonWidget _buttonPause;

        [BindWidget("button_end")]
        private ButtonWidget _buttonEnd;

        [BindWidget("button_auto_small")]
        private ButtonWidget _buttonAutoSmall;

        [BindWidget("button_play_small")]
        private ButtonWidget _buttonPlaySmall;
        [BindWidget("button_pause_small")]
        private ButtonWidget _buttonPauseSmall;

        [BindWidget("button_end_small")]
        private ButtonWidget _buttonEndSmall;
        [BindWidget("battle_hint_area")]
        private TouchAreaWidget _hintArea;

        [BindWidget("playback_top")]
        private Widget _playbackTop;
        [BindWidget("playback")]
        private Widget _playback;

        [BindWidget("reward")]
        private Widget _reward;
        [BindWidget("win_info_text")]
        private TextWidget _winInfoText;

        [BindWidget("win_message")]
        private Widget _winMessage;

        [BindWidget("win_message_username")]
        private TextWidget _winMessageUsername;

        [BindWidget("win_reward")]
        private Widget _winReward;
        [BindWidget("win_reward_text")]
        private HintedTextWidget _winRewardText;

        [BindWidget("win_item_reward_text")]
        private HintedTextWidget _winItemRewardText;

        [BindWidget("battle_info_text")]
        private TextWidget _battle_info_text;

        [BindWidget("center_text_bg")]
        private ImageHeightAnimated _center_text_bg;

        [BindWidget("image_abil_place")]
        private Widget _image_abil_place;

        [BindWidget("statistics")]
        private Widget _statistics;

        [BindWidget("stat_total_dmg_left")]
        private TextWidget _stat_total_dmg_left;

        [BindWidget("stat_total_dmg_right")]
        private TextWidget _stat_total_dmg_right;

        [BindWidget("stat_total_heal_left")]
        private TextWidget _stat_total_heal_left;

        [BindWidget("stat_total_heal_right")]
        private TextWidget _stat_total_heal_right;

        [BindWidget("stat_max_dmg_left")]
        private TextWidget _stat_max_dmg_left;

        [BindWidget("stat_max_dmg_right")]
        private TextWidget _stat_max_dmg_right;

        [BindWidget("stat_abil_left")]
        private TextWidget _stat_abil_left;

        [BindWidget("stat_abil_right")]
        private TextWidget _stat_abil_right;

        [BindWidget("reward_text")]
        private HintedTextWidget _rewardText;

        [BindWidget("message_pause")]
        private Widget _messagePause;
        [BindWidget("message_pause_text")]
        private TextWidget _messagePauseText;

        [BindWidget("reward_left")]
        private Widget _rewardLeft;

        [BindWidget("reward_left_bg")]
        private ImageWidget _rewardLeftImage;

        [BindWidget("reward_left_xp")]
        private TextWidget _rewardLeftText;

        [BindWidget("reward_right")]
        private Widget _rewardRight;

        [BindWidget("reward_right_bg")]
        private ImageWidget _rewardRightImage;

        [BindWidget("reward_right_xp")]
        private TextWidget _rewardRightText;

        [BindWidget("start_message")]
        private Animation.AnimableWidget _startAnimation;
        [BindWidget("start_message_left")]
        private TextWidget _startLeftText;
        [BindWidget("start_message_right")]
        private TextWidget _startRightText;

        [BindWidget("close_form")]
        private ButtonWidget _buttonCloseForm;

        [BindWidget("replay_anim")]
        private Animation.AnimableWidget _replayAnim;

        [BindWidget("replay_corner")]
        private Widget _replayCorner;

        [BindWidget("battle_managed_actions")]
        private BattleManagedActionsWidget _managedAbilities;

        /// <summary>
        /// One HeroView per side drives the HP and mana bars, item slots, buff slots and ability
        /// widget. The widgets are connected in _OnConstructed.
        /// </summary>
        private HeroView _leftView;
        private HeroView _rightView;

        /// <summary>
        /// Per-side statistics. Each one raises changed whenever its values change, and
        /// _UpdateStatistic then recolours the statistics panel.
        /// </summary>
        private TeamStatistic _leftStatistic;
        private TeamStatistic _rightStatistic;

        private StartBattleEffect _startEffect;

        /// <summary>
        /// Builds the non-widget helpers. Widget fields are not available yet, so wiring to bound
        /// widgets waits for _OnConstructed.
        /// </summary>
        public BattleArenaForm()
        {
            _leftView = new HeroView(HeroView.TypeSide.TYPE_LEFT);
            _rightView = new HeroView(HeroView.TypeSide.TYPE_RIGHT);
            _leftStatistic = new TeamStatistic();
            _rightStatistic = new TeamStatistic();

            _leftStatistic.changed += this._UpdateStatistic;
            _rightStatistic.changed += this._UpdateStatistic;
            _startEffect = new StartBattleEffect(this);
        }

        // определяем размеры и местоположение арены
        private float battleScale = 1.0f;

        /// <summary>
        /// Pause budget for interactive battles. It is set only in _OnConstructed, so rewinds
        /// within the same form share what is left. backupPauseText keeps the proto's pause
        /// caption, so unpausing can restore it after the countdown text.
        /// </summary>
        private int remainingPauseSeconds; // remains seconds to pause
        private string backupPauseText;

        //массивы моделей бойцов
        List<BattleUnit> units = new List<BattleUnit>();
        List<WeaponObject> weapons = new List<WeaponObject>();

        BattleEffectsSet _battleEffects = new BattleEffectsSet();

        /// <summary>
        /// Current and target parallax pan, both kept in [-1, 1] by moveArena. Quant eases the
        /// current value toward the target.
        /// </summary>
        private float curArenaPos = 0.0f;
        private float finalArenaPos = 0.0f;
        
        private Animations.ParalaxBack _paralaxBack = new Animations.ParalaxBack();//арена
        private Vector _battleCenter;

        // способ показа юнитов
        int topTeamId = 0;


        /// <summary>
        /// Set by draw and onStart, and consumed by the next Quant, which rebuilds the parallax
        /// geometry once and clears the flag.
        /// </summary>
        private bool needToUpdateGeometry = true;

        /// <summary>
        /// Fills the table used by _setBattlePlace, indexed by class id 0 to 4.
        /// </summary>
        static BattleArenaForm()
        {
            arenaIDs = new string[] {
                "ARENA_ROCK", 
                "ARENA_ROCK",
                "ARENA_KARAOKE",
                "ARENA_RAP",
                "ARENA_GLAMOUR",
            };
        }

        // точки привязки бойцов
        BattleUnit[] leftTeamPositions = new BattleUnit[4];
        BattleUnit[] rightTeamPositions = new BattleUnit[4];

        /// <summary>
        /// Read in _OnDestroyed to decide whether to show the map and restore the previous main
        /// form. DestroyBattle sets both flags before destroying.
        /// </summary>
        public bool bRestoreMap = true;
        public bool bRestoreLastState = false;

        /// <summary>
        /// Per-tick update. It moves the pan a fraction of the remaining distance, dTime × distance
        /// × 5, and snaps it when within 0.05. For example, from 0 toward 1 with dTime 0.02 the pan
        /// moves 0.1, and from 0.97 it snaps to 1. Weapons are updated and re-projected through
        /// ArenaTransform every tick, then hit effects advance.
        /// </summary>
        public void Quant(double dTime)
        {
            //применяем анимацию параллакса
            if (finalArenaPos != curArenaPos)
            {
                float incr = (finalArenaPos - curArenaPos);
                if (incr != 0.0f)
                {
                    float new_value = (float)dTime * incr * 5.0f;
                    curArenaPos += new_value;

                    if (Math.Abs(curArenaPos - finalArenaPos) < 0.05)
                    {
                        curArenaPos = finalArenaPos;
                    }
                    _paralaxBack.SetParalax(curArenaPos);
                }
            }
            
            //тикаем бэк
            _paralaxBack.Update();

            if (needToUpdateGeometry)
            {
                _paralaxBack.PrepareGeometry(CameraTransform);
                needToUpdateGeometry = false;
            }
            
            //пересчитываем геометрию всего оружия
            foreach (var weapon in weapons)
            {
                weapon.Update();
                weapon.PrepareGeometry(ArenaTransform);
            }

            battleEffects.Quant(ArenaTransform);
        }

        /// <summary>
        /// Advances each unit's animation by one frame.
        /// </summary>
        public void GoToNextAnimFrame()
        {
            foreach (var unit in units)
            {
                unit.GoToNextAnimFrame();
            }
        }
        /// <summary>
        /// Rebuilds every unit's geometry unconditionally. UpdateBattleCenter calls it after the
        /// arena moves or rescales.
        /// </summary>
        public void ForcedPrepareGeometry()
        {
            //пересчитываем геометрию всех юнитов
            foreach (var unit in units)
            {
                unit.ForcedPrepareGeometry();
            }
        }

        /// <summary>
        /// Sort key for drawing. Units of the top team get 1000 added to their y, so they sort
        /// after the rest and are drawn over them. For example, y 40 on the top team gives 1040.
        /// </summary>
        private float UnitYPos(int unitId)
        {
            return units[unitId].HeroObject.Position.y + (units[unitId].teamId == topTeamId ? 1000 : 0);
        }

        /// <summary>
        /// Draws the back first, then units, weapons and effects, so later layers overlap earlier
        /// ones. The order array comes from a shared pool and must be returned with Free after use.
        /// The comparator sorts unit indices by UnitYPos in ascending order, and units are drawn in
        /// that order.
        /// </summary>
        public void draw(UnityEngine.Camera camera)
        {
            _paralaxBack.Draw(null);
            needToUpdateGeometry = true;

            int[] order = global::ArrayPool.Instance.Allocate<int>(units.Count);
            for (int i = 0; i < order.Length; i++)
                order[i] = i;
            System.Array.Sort<int>(order, delegate (int p0, int p1)
        {
                float thisY = this.UnitYPos(p0);
                float otherY = this.UnitYPos(p1);
                if (thisY < otherY)
                    return -1;
                if (thisY > otherY)
                    return 1;
                return 0;
            });
            for (int i = 0; i < order.Length; i++)
                units[order[i]].draw(camera);
            global::ArrayPool.Instance.Free<int>(ref order);
            foreach (var weapon in weapons)
            {
                weapon.Draw(null);
            }

            battleEffects.Draw();
        }

        /// <summary>
        /// Debug helper that appends one line per visible unit to a fixed log file on disk, between
        /// two separator lines.
        /// </summary>
        public void logUnits()
        {
            string path = "C:\\Work\\mwhd_log.txt";
            StreamWriter sw = new StreamWriter(path, true);
            sw.WriteLine("-------------------------------------------------------------");
            foreach (var unit in units)
            {
                if (!unit.clip.HeroObject.Visible)
                    continue;

                string s = "Unit pos: " + unit.getLogString(true);
                sw.WriteLine(s);
            }
            sw.WriteLine("-------------------------------------------------------------");
            sw.Close();
        }
        /// <summary>
        /// Debug overlay drawn in arena space. The inverse camera transform multiplied by the arena
        /// transform maps arena coordinates into the pixel matrix. It draws a red cross at the
        /// arena origin, green crosses at both team anchors, and three sides of a 640-wide,
        /// 260-high box above the origin. The fill material is registered on first use and freed
        /// after drawing.
        /// </summary>
        public void drawDebugGrid(UnityEngine.Camera camera)
        {
            var t = CameraTransform.Invert.Mult(ArenaTransform);

            var anchor_0 = unitAnchorPoint(0).ToVector3();
            var anchor_1 = unitAnchorPoint(1).ToVector3();

            int W = ARENA_WIDTH;
            int H = 260;

            GL.PushMatrix();
            GL.LoadPixelMatrix(0, Screen.width, Screen.height, 0);
            GL.MultMatrix(t.ToMatrix4D());

            GL.Viewport(new UnityEngine.Rect(0, 0, Screen.width, Screen.height));


            MaterialHolder.DeactivateCurrentShader();
            if (!UnityMaterialPool.IsRegistrated("Hidden/Fill"))
            {
                UnityMaterialPool.RegistrateMaterial(new UnityEngine.Material(Shader.Find("Hidden/Fill")));
            }

            MaterialHolder mat = UnityMaterialPool.Create("Hidden/Fill");
            mat.SetPass(0);

            Action<Vector3, Color> drawPoint = (pos, color) =>
                {
                    GL.Color(color);
                    GL.Vertex(pos + new Vector3(-10, 0));
                    GL.Vertex(pos + new Vector3(10, 0));

                    GL.Vertex(pos + new Vector3(0, -10));
                    GL.Vertex(pos + new Vector3(0, 10));
                };

            GL.Begin(GL.LINES);
            //draw 0,0
            drawPoint(Vector3.zero, Color.red);
            drawPoint(anchor_0, Color.green);
            drawPoint(anchor_1, Color.green);

            //draw box
            GL.Vertex(new Vector3(-W / 2, -H));
            GL.Vertex(new Vector3(W / 2, -H));

            GL.Vertex(new Vector3(-W / 2, -H));
            GL.Vertex(new Vector3(-W / 2, 0));

            GL.Vertex(new Vector3(W / 2, -H));
            GL.Vertex(new Vector3(W / 2, 0));

            GL.End();

            mat.Free();

            GL.PopMatrix();
        }

        /// <summary>
        /// Resets the top team to -1. attachUnit calls it, and so does every unit z-order event, so
        /// any earlier moveTeamToTop is dropped.
        /// </summary>
        internal void updateUnitsZOrder()
        {
            this.topTeamId = -1;
        }

        public void moveTeamToTop(int teamID)
        {
            this.topTeamId = teamID;
        }

        /// <summary>
        /// Assigns the unit a free place and anchor before adding it to the units list and
        /// subscribing to its events. _clearInternal and dettachUnit undo the subscriptions.
        /// </summary>
        public void attachUnit(BattleUnit unit)
        {
            unit.setBattleArena(this);
            findFreePlace(unit);
            units.Add(unit);
            addUnitListeners(unit);
            updateUnitsZOrder();
        }

        /// <summary>
        /// The event set here must match removeUnitListeners exactly, or detached units would keep
        /// calling into this form.
        /// </summary>
        private void addUnitListeners(BattleUnit unit)
        {
            unit.addEventListener(GameEvent.UnitBeatReal, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitHealReal, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitBlocked, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitParried, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitDodged, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitCriticalHitReal, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitCriticalHealReal, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitPathCooldown, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitMissed, onBattleUnitEvent);
            unit.addEventListener(GameEvent.UnitZOrderChanded, onZOrder);
            unit.addEventListener(GameEvent.UnitDead, onDead);
        }

        private void removeUnitListeners(BattleUnit unit)
        {
            unit.removeEventListener(GameEvent.UnitBeatReal, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitHealReal, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitBlocked, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitParried, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitDodged, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitCriticalHitReal, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitCriticalHealReal, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitPathCooldown, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitMissed, onBattleUnitEvent);
            unit.removeEventListener(GameEvent.UnitZOrderChanded, onZOrder);
            unit.removeEventListener(GameEvent.UnitDead, onDead);
        }

        private bool onZOrder(Logic.Event evnt)
        {
            this.updateUnitsZOrder();
            return false;
        }

        /// <summary>
        /// Frees the dead unit's place slot so a later unit on that side can take it. The unit
        /// itself stays in the units list.
        /// </summary>
        private bool onDead(Logic.Event evnt)
        {
            this.clearUnitPosition(evnt.owner as BattleUnit);
            return false;
        }

        /// <summary>
        /// Spawns floating text over a unit for its hit events, skipped in fast view. The anchor is
        /// the unit's x and the top of its "anims" child box scaled by zoom. Misses, parries and
        /// dodges show MISS text raised 35 units. Blows show HEAL when dhp is positive, raised 20.
        /// Otherwise they show BLOCK when block is positive, DAMAGE_CRIT on a crit, or DAMAGE,
        /// offset 5 up and 25 sideways by team. Heal events make no effect here.
        /// </summary>
        private bool onBattleUnitEvent(Logic.Event _evnt)
        {
            var evnt = _evnt as Battle.BattleUnitEvent;
            if (evnt.fastView)
            {
                return false;
            }
            
            BattleUnit owner = evnt.owner as BattleUnit;
            var bbox = owner.HeroObject.GetChildBBox("anims");
            Vector2 anchorPoint;
            anchorPoint.x = owner.HeroObject.X;
            anchorPoint.y = owner.HeroObject.Y + bbox.Y * owner.HeroObject.Zoom;

            Vector2 shift = Vector2.zero;

            BattleEffect effect = null;
            switch (evnt.gameEvent)
            {
                case GameEvent.UnitMissed:
                case GameEvent.UnitParried:
                case GameEvent.UnitDodged:
                    effect = battleEffects.RetainInactiveEffect();
                    effect.Construct(BattleEffect.Type.MISS);
                    string missMessage = string.Empty;
                    switch (evnt.gameEvent)
                    {
                        case GameEvent.UnitBlocked:
                            missMessage = TextManager.Singleton.ParseAndFormat("BATTLE_BLOCK");
                            break;
                        case GameEvent.UnitMissed:
                            missMessage = TextManager.Singleton.ParseAndFormat("ADD_TURN");
                            break;
                        case GameEvent.UnitDodged:
                            missMessage = TextManager.Singleton.ParseAndFormat("BATTLE_DODGE");
                            break;
                        case GameEvent.UnitParried:
                            missMessage = TextManager.Singleton.ParseAndFormat("BATTLE_MISS");
                            break;
                    }
                    effect.Text.SetText(missMessage);
                    // Offsets are scaled by the unit's zoom before being added to the anchor. For
                    // example, zoom 2 and anchor (100, -50) put the miss text at (100, -120).
                    shift.y -= 35;
                    shift = anchorPoint + shift * owner.HeroObject.Zoom;
                    effect.Start(shift.x, shift.y);
                    break;
                case GameEvent.UnitHealReal:
                    break;
                case GameEvent.UnitBeatReal:
                    var change = (int)(evnt.value as Logic.IDataParams).Get("dhp");
                    var block = (int)(evnt.value as Logic.IDataParams).Get("block");
                    var type = BattleEffect.Type.DAMAGE;

                    if (change > 0)
                    {
                        type = BattleEffect.Type.HEAL;
                        shift.y -= 20;
                    }
                    else
                    {
                        shift.y -= 5;
                        shift.x += owner.IsLeft ? -25 : ARENA_DY;
                        if (block > 0)
                        {
                            type = BattleEffect.Type.BLOCK;
                        }
                        else if ((bool)(evnt.value as Logic.IDataParams).Get("crit"))
                        {
                            type = BattleEffect.Type.DAMAGE_CRIT;
                        }
                    }

                    effect = battleEffects.RetainInactiveEffect();
                    effect.Construct(type);
                    // For a blocked blow the effect starts at the blocked amount, negated, and
                    // ends at the hp change, so both numbers appear. Other types show only the hp
                    // change.
                    if(type == BattleEffect.Type.BLOCK)
                    {
                        effect.Value = -block;
                        effect.EndValue = change;
                    }
                    else
                    {
                        effect.Value = change;
                    }

                    var isLeft = owner.teamId == BattleSerializer.BattleSerializer.TEAM_LEFT;
                    shift = anchorPoint + shift * owner.HeroObject.Zoom;
                    effect.Start(shift.x, shift.y, isLeft);
                    break;
            }

            // The pooled effect is handed back to the set through ReleaseActiveEffect once it has
            // been started.
            if (effect != null)
            {
                battleEffects.ReleaseActiveEffect(effect);
            }

            return false;
        }

        /// <summary>
        /// The arena centre in back coordinates: the parallax position plus its arena-centre
        /// offset, the same translation that ArenaTransform uses.
        /// </summary>
        public Vector arenaCenter()
        {
            var shift = _paralaxBack.ArenaCenter;
            Vector ret = new Vector(_paralaxBack.X + shift.x, _paralaxBack.Y + shift.y);
            return ret;
        }

        /// <summary>
        /// Left team anchors at x = -175 and the right team at x = +175, both on the baseline y =
        /// 0.
        /// </summary>
        public Vector unitAnchorPoint(int teemId)
        {
            if (teemId == BattleSerializer.BattleSerializer.TEAM_LEFT)
            {
                return new Vector(-ANCHOR_SHIFT, 0);
            }
            else
            {
                return new Vector(ANCHOR_SHIFT, 0);
            }
        }

        /// <summary>
        /// Builds a new matrix from the GUI camera each time it is read, so it follows camera
        /// changes without caching.
        /// </summary>
        public Matrix2D CameraTransform
        {
            get
            {
                var cameraMatrixInverted = GuiSystem.GuiCamera.cameraToWorldMatrix;
                // делаем Z экранной, что бы видеть на экране то, что добавляем в сцену
                cameraMatrixInverted.m22 = 1.0f;
                cameraMatrixInverted.m23 = 0.0f;

                return new Matrix2D(cameraMatrixInverted);
            }
        }

        /// <summary>
        /// Camera transform times a translate-and-scale to the arena centre by battleScale.
        /// Weapons, effects and units are placed in this space, with the origin at the arena
        /// centre.
        /// </summary>
        public Matrix2D ArenaTransform
        {
            get
            {
                var shift = _paralaxBack.ArenaCenter;
                Matrix2D ret = CameraTransform.Mult(Matrix2D.TranslateScale(_paralaxBack.X + shift.x, _paralaxBack.Y + shift.y, battleScale, battleScale));
                return ret;
            }
        }

        public void shake(string label)
        {
            _paralaxBack.StartAction(label);
        }

        /// <summary>
        /// Reverses attachUnit: frees the place, unlinks the arena, drops the listeners and removes
        /// the unit from the draw list.
        /// </summary>
        public void dettachUnit(BattleUnit unit)
        {
            this.clearUnitPosition(unit);
            unit.setBattleArena(null);
            removeUnitListeners(unit);
            units.Remove(unit);
        }

        /// <summary>
        /// Clears only the first slot holding this unit, on the unit's own side. A null unit is
        /// ignored, as onDead may pass a non-BattleUnit owner.
        /// </summary>
        private void clearUnitPosition(BattleUnit unit)
        {
            if (unit == null)
            {
                return;
            }

            BattleUnit [] team = unit.IsLeft ? leftTeamPositions : rightTeamPositions;
            for (int i = 0; i < 4; ++i)
            {
                if (team[i] == unit)
                {
                    team[i] = null;
                    break;
                }
            }
        }

        /// <summary>
        /// Takes the first free slot i on the unit's side as place i+1. If all four slots are
        /// taken, place stays 0 and the unit gets the same point as place 1. It also resets the
        /// unit's current position to its anchor.
        /// </summary>
        public void findFreePlace(BattleUnit unit)
        {
            if(unit != null)
            {
                var idx = 0;
                var team = unit.IsLeft ? leftTeamPositions : rightTeamPositions;
                for (var i = 0; i < 4; ++i)
                {
                    if (team[i] == null)
                    {
                        team[i] = unit;
                        idx = i + 1;
                        break;
                    }
                }

                Vector point = calcPlacePoint(idx, unit.IsLeft);

                unit.AnchorPoint = point;
                unit.SetCurPos(0f, 0f);
            }
        }

        /// <summary>
        /// Alternates places above and below the baseline while pushing them outward. Place 1 gives
        /// (175, 0). Place 2 gives y 25, x 200. Place 3 gives y -25, x 150. Place 4 gives y 50, x
        /// 225. The left side mirrors x to negative values.
        /// </summary>
        private Vector calcPlacePoint(int place, bool isLeft)
        {
            var shift = place / 2 * (place % 2 != 0 ? -1 : 1);
            var shiftTotal = shift * ARENA_DY;
            Vector point;
            point = new Vector();
            point.y = shiftTotal;
            point.x = ANCHOR_SHIFT + point.y;
            if (isLeft) {
                point.x = -point.x;
            }

            return point;
        }

        /// <summary>
        /// Weapons are made visible on attach. dettachWeapon only removes them from the list;
        /// weapons still in the list at _clearInternal are deconstructed there.
        /// </summary>
        public void attachWeapon(WeaponObject weapon)
        {
            weapon.Visible = true;
            weapons.Add(weapon);
        }

        public void dettachWeapon(WeaponObject weapon)
        {
            weapons.Remove(weapon);
        }

        /// <summary>
        /// Only the target is clamped to [-1, 1] and stored here; Quant eases toward it.
        /// </summary>
        public void moveArena(float offset)
        {
            if (offset < -1.0f)
                offset = -1.0f;
            if (offset > 1.0f)
                offset = 1.0f;

            // сохраняем желаемый панораму
            finalArenaPos = offset;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("BattleArenaForm");
        }

        /// <summary>
        /// Effects are disabled while the base constructs bound widgets and are restored
        /// afterwards. The rest of setup follows: reset the arena, load share limits, wire HUD
        /// views and buttons, close the map, stop ambient sound, build the parallax from
        /// arenaResID, and centre the arena. The per-second handlers subscribed here are removed in
        /// _OnDestroy.
        /// </summary>
        protected override void _OnConstructed()
        {
            var oldEnableFx = Form.enableFx;
            Form.enableFx = false;

            base._OnConstructed();

            _clearInternal();
			
			_initShareLockState();

            _leftView.
                setBarCtrls(_leftHpBarWidget, _leftManaBarWidget).
                setWeaponSlots(_leftItemsWidget).
                setBuffSlots(_leftBuffsWidget).
                setAbilityCtrls(_leftAbilityWidget);

            _rightView.
                setBarCtrls(_rightHpBarWidget, _rightManaBarWidget).
                setWeaponSlots(_rightItemsWidget).
                setBuffSlots(_rightBuffsWidget).
                setAbilityCtrls(_rightAbilityWidget);

            _rightItemBuffsWidget.setInvert(true);

            _buttonShareChat.pressed += this._onShareChatClick;

            // The rewind button goes to _onPlayClick, which replays only after the battle has
            // finished. Exit and close both go to _closeBattleForm, which restores the map and the
            // previous form.
            _buttonRewind.pressed += this._onPlayClick;

            _buttonPlay.pressed += this._onPlayPause;
            _buttonPause.pressed += this._onPlayPause;

            _buttonEnd.pressed += this._onForwardClick;

            _buttonPlaySmall.pressed += this._onPlayPause;
            _buttonPauseSmall.pressed += this._onPlayPause;

            _buttonEndSmall.pressed += this._onForwardClick;

            _hintArea.tapped += this._onHintTouched;

            _buttonExit.pressed += (b) =>
                {
                    _closeBattleForm();
                };
            _buttonCloseForm.pressed += (b) =>
                {
                    _closeBattleForm();
                };

            Form.enableFx = oldEnableFx;

            Map.MapForm.Close();

            Audio.SoundManager.StopAmbient(true);

            this.UpdateView(true);
            _paralaxBack.Construct(arenaResID.ToLower());
            _paralaxBack.PlaySound = true;

            _paralaxBack.Visible = true;

            UpdateBattleCenter(true);

            _paralaxBack.SetParalax(0.0f);

            finalArenaPos = 0.0f;
            this.curArenaPos = 0.0f;
            remainingPauseSeconds = MAX_PAUSE_SECONDS;
            GameCore.LogicSession.oneSecondPassed += updateChatShareButtonState;
            GameCore.LogicSession.oneSecondPassed += _processPauseTime;
            backupPauseText = _messagePauseText.Text;
        }

        /// <summary>
        /// Records where to return to, read back in _OnDestroyed, before destroying the form.
        /// </summary>
        public void DestroyBattle(bool restoreMap, bool restoreLastState)
        {
            this.bRestoreMap = restoreMap;
            this.bRestoreLastState = restoreLastState;
            this.Destroy();
        }

        /// <summary>
        /// Unsubscribes the per-second handlers first so no tick reaches a half-torn-down form,
        /// then releases the GUI lock and enemy search. It then clears and destroys the battle
        /// through _clear(true) and releases render targets, resource pools and background sounds.
        /// </summary>
        protected override void _OnDestroy()
        {
            GameCore.LogicSession.oneSecondPassed -= updateChatShareButtonState;
            GameCore.LogicSession.oneSecondPassed -= _processPauseTime;

            _UnlockGui();

            FindEnemyForm.UnlockSearch();

            this._clear(true);

            UnityRenderTargetPool.Instance.Clear();

            GameData.storedHeroData.checkForUpdate();
            
            ResourcePoolsManager.Instance.ClearAll();

            _paralaxBack.StopAllSounds();
            _paralaxBack.Deconstruct();
            _startEffect = null;

            base._OnDestroy();
        }

        /// <summary>
        /// Runs after destruction: shows the map and/or restores the last main form, with effects
        /// suppressed during the restore.
        /// </summary>
        protected override void _OnDestroyed()
        {
            if (bRestoreMap)
            {
                Map.MapForm.Show();
            }

            if (bRestoreLastState)
            {
                var oldEnableFx = Form.enableFx;
                Form.enableFx = false;
                MainForm.RestoreLast();
                Form.enableFx = oldEnableFx;
            }

            base._OnDestroyed();
        }

        /// <summary>
        /// Mirrors the auto-battle state on both auto buttons without raising their events.
        /// </summary>
        private void updateAutoState(bool auto)
        {
            if (_buttonAuto != null)
            {
                _buttonAuto.SetState(auto ? ButtonWidget.State.Pressed : ButtonWidget.State.Normal, false);
            }
            if (_buttonAutoSmall != null)
            {
                _buttonAutoSmall.SetState(auto ? ButtonWidget.State.Pressed : ButtonWidget.State.Normal, false);
            }
        }

        /// <summary>
        /// In interactive battles the auto buttons are enabled and forward to the abilities widget.
        /// Game pauses are handled, and when the last command finishes every one of these links is
        /// undone and playback controls return. The top playback strip replaces the bottom one only
        /// when the abilities widget has at least 3 rows of slots. For example, interactive with 3
        /// rows shows playback_top and hides playback. Non-interactive battles show the statistics
        /// panel instead.
        /// </summary>
        private void _updateManagedBatteControlsVisibility()
        {
            var controller = this.battleController.battleProviderControl;
            var isInteractiveControl = controller.IsInteractive;

            var playbackVisible = !isInteractiveControl || _managedAbilities.getSlotsRowsCount() < 3;

            if (_buttonAuto != null)
            {
                _buttonAuto.SetState(isInteractiveControl ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
                if(isInteractiveControl)
                {
                    _buttonAuto.pressed += _managedAbilities.onAutoBattle;
                }
            }

            if (_buttonAutoSmall !=  null)
            {
                _buttonAutoSmall.SetState(isInteractiveControl ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
                if(isInteractiveControl)
                {
                    _buttonAutoSmall.pressed += _managedAbilities.onAutoBattle;
                }
            }

            TrySetVisibility(_playbackTop, isInteractiveControl && !playbackVisible);
            TrySetVisibility(_playback, !isInteractiveControl || playbackVisible);

            if (isInteractiveControl)
            {
                _managedAbilities.onAutoChanged += this.updateAutoState;

                _managedAbilities.updateSlotChoiceSelection(true);

                GameCore.Instance.onPause += _OnPauseGame;
                controller.OnLastCommandFinish += () =>
                                    {
                                        if (!_center_text_bg.Visible)
                                        {
                                            _center_text_bg.Height = _managedAbilities.Height;
                                        }
                                        _managedAbilities.Visible = false;
                                        TrySetVisibility(_playbackTop, false); // should be always false!
                                        TrySetVisibility(_playback, true);

                                        _managedAbilities.onAutoChanged -= this.updateAutoState;
                                        GameCore.Instance.onPause -= _OnPauseGame;

                                        if (_buttonAuto != null)
                                        {
                                            _buttonAuto.pressed -= this._managedAbilities.onAutoBattle;
                                        }
                                        if (_buttonAutoSmall != null)
                                        {
                                            _buttonAutoSmall.pressed -= this._managedAbilities.onAutoBattle;
                                        }
                                    };

                _statistics.Visible = false;
                _center_text_bg.Visible = false;
			}
            else
            {
                animateStatistics();
            }

            _managedAbilities.Visible = isInteractiveControl;
        }

        /// <summary>
        /// A game pause completes every pending battle command. Resuming jumps to the end and
        /// unpauses.
        /// </summary>
        private void _OnPauseGame(bool paused)
        {
            if(paused)
            {
                this.getBattleProvider().CompleteAllCommands();
            }
            else
            {
                this._onForwardClick(null);
            }
        }

        /// <summary>
        /// The arena centre is the point at half the width and 80 percent of the height of the
        /// centre widget, converted to screen units by the GUI scale, translation and aspect ratio.
        /// Layout is redone when forced or when that point moves by more than 0.00001 in summed x
        /// and y distance. For example, width 640, ratio 1 and scale 1.5 give battleScale 1.5. The
        /// back is then placed so its arena centre lands on that point, and back, weapons and units
        /// are re-projected.
        /// </summary>
        private void UpdateBattleCenter(bool forced)
        {
            Geom2d.Rect r = _centerWidget.ScreenRect;
            Vector resPos = new Vector(
                r.X + 0.5f * r.Width,
                r.Y + 0.8f * r.Height);
            resPos *= GuiSystem.Scale;
            resPos += GuiSystem.Translation;

            resPos.x *= GuiScreenInfo.AvRatio();
            resPos.y *= GuiScreenInfo.AvRatio();

            if (forced || Mathf.Abs(resPos.x - _battleCenter.x) + Mathf.Abs(resPos.y - _battleCenter.y) > 0.00001f)
            {
                _battleCenter = resPos;

                this.battleScale = r.Width * GuiScreenInfo.AvRatio() * GuiSystem.Scale / 640;

                _paralaxBack.InternalZoomModifier = this.battleScale;

                var shift = _paralaxBack.ArenaCenter;
                _paralaxBack.X = _battleCenter.x - shift.x;
                _paralaxBack.Y = _battleCenter.y - shift.y;

                _paralaxBack.PrepareGeometry(CameraTransform);

                foreach (var weapon in weapons)
                {
                    weapon.Update();
                    weapon.PrepareGeometry(ArenaTransform);
                }

				ForcedPrepareGeometry();
            }
        }

        /// <summary>
        /// Re-checks the arena centre on every draw so a resized or moved centre widget relays the
        /// arena before drawing.
        /// </summary>
        public override void OnDraw()
        {
            UpdateBattleCenter(false);
            base.OnDraw();
        }

        /// <summary>
        /// Returns the arena to its pre-battle state. It empties place slots, resets the finish and
        /// pause flags, drops battleFinished subscribers, sets buttons to the in-battle state,
        /// destroys team views, clears statistics and HUD views, detaches listeners from every
        /// unit, deconstructs every weapon, releases effects, stops the start animation and hides
        /// the reward and statistics panels. Provider and controller are left to _clear.
        /// </summary>
        private void _clearInternal()
        {
            for (var i = 0; i < leftTeamPositions.Length; ++i)
            {
                leftTeamPositions[i] = null;
            }

            for (var i = 0; i < rightTeamPositions.Length; ++i)
            {
                rightTeamPositions[i] = null;
            }

            _isFinished = false;
            _paused = false;
            _pausedPrev = false;

            battleFinished = null;

            this.hideWinMessage();

            TrySetVisibility(_buttonShareChat, false);
            TrySetVisibility(_buttonRewind, false);
            TrySetVisibility(_buttonExit, false);
            TrySetVisibility(_buttonAuto, true);
            TrySetVisibility(_buttonPlay, false);
            TrySetVisibility(_buttonPause, true);
            TrySetVisibility(_buttonEnd, true);

            TrySetVisibility(_buttonAutoSmall, true);
            TrySetVisibility(_buttonPlaySmall, false);
            TrySetVisibility(_buttonPauseSmall, true);
            TrySetVisibility(_buttonEndSmall, true);

            if (_buttonPause != null)
            {
                _buttonPause.SetState(ButtonWidget.State.Normal);
            }
            if (_buttonPauseSmall != null)
            {
                _buttonPauseSmall.SetState(ButtonWidget.State.Normal);
            }

            if (_replayAnim != null)
            {
                _replayAnim.StopAnimation();
                _replayAnim.Visible = false;
            }
            if (_replayCorner != null)
            {
                _replayCorner.Visible = false;
            }

            if (_buttonExit != null)
            {
                if (_leftTeamView != null)
                {
                    _leftTeamView.clear();
                    _leftTeamView.Detach();
                    _leftTeamView.Destroy();
                    _leftTeamView = null;
                }
            }

            if (_rightTeamView != null)
            {
                _rightTeamView.clear();
                _rightTeamView.Detach();
                _rightTeamView.Destroy();
                _rightTeamView = null;
            }

            if (_leftStatistic != null)
            {
                _leftStatistic.clear();
            }
            if (_rightStatistic != null)
            {
                _rightStatistic.clear();
            }

            if (_leftView != null)
            {
                _leftView.clear();
            }

            if (_rightView != null)
            {
                _rightView.clear();
            }

            if (_messagePause != null)
            {
                _messagePause.Visible = false;
            }

            foreach (BattleUnit unit in units)
            {
                removeUnitListeners(unit);
                unit.clearHandlers();
            }
            units.Clear();

            foreach (WeaponObject weapon in weapons)
            {
                weapon.Deconstruct();
                weapon.clearHandlers();
            }
            weapons.Clear();

            this.battleEffects.Release();

            this._clearStartEffect();

            this.showRewardLeft(false);
            this.showRewardRight(false);
            this.setBattleInfoMessage(string.Empty);
            _statistics.Visible = false;
            _reward.Visible = false;
            _winInfoText.Visible = false;
            this.showMoneyReward(false);
        }

        /// <summary>
        /// Spawns a fresh team view of the given type inside the left stats container, with false
        /// as the side argument; the right-side version passes true. The previous view is not
        /// destroyed here, which _clearInternal does before a new battle.
        /// </summary>
        public void setLeftBattleType(TeamViewWidget.TeamType teamType)
        {
            _leftTeamView = Widget.Spawn<TeamViewWidget>(
                (TeamViewWidget tw) => tw.SetTeamType(teamType, false));
            _leftTeamView.AttachTo(_stats1);
            BindWidgets(_leftTeamView);
        }

        public void setRightBattleType(TeamViewWidget.TeamType teamType)
        {
            _rightTeamView = Widget.Spawn<TeamViewWidget>(
                (TeamViewWidget tw) => tw.SetTeamType(teamType, true));
            _rightTeamView.AttachTo(_stats2);
            BindWidgets(_rightTeamView);
        }


        /// <summary>
        /// Filters each side to fighters with portrait data and renders all portraits in one batch.
        /// Big portraits come first, then small portraits, then small backgrounds, and small
        /// entries are included only for sides with more than one fighter. For example, one left
        /// and three right fighters give 4 big, 3 small and 3 background snapshots, and the right
        /// side's small entries start at index 0 because the left side has none.
        /// </summary>
        public void initTeams(List<BattleUnit> left, List<BattleUnit> right)
        {
            List<BattleUnit> fighterUnitsLeft = new List<BattleUnit>();
            List<BattleUnit> fighterUnitsRight = new List<BattleUnit>();

            List<Units.UnitData> dataLeft = new List<Units.UnitData>();
            List<Units.UnitData> dataRight = new List<Units.UnitData>();

            List<bool> facingLeft = new List<bool>();
            List<bool> facingRight = new List<bool>();

            foreach (var unit in left)
            {
                if (unit != null && unit.isFighter())
                {
                    var unitData = HeroPortraitWidgetBase.GetUnitData(unit);
                    if (unitData != null)
                    {
                        fighterUnitsLeft.Add(unit);
                        dataLeft.Add(unitData);
                        facingLeft.Add(unit.IsRight);
                    }
                }
            }

            foreach (var unit in right)
            {
                if (unit != null && unit.isFighter())
                {
                    var unitData = HeroPortraitWidgetBase.GetUnitData(unit);
                    if (unitData != null)
                    {
                        fighterUnitsRight.Add(unit);
                        dataRight.Add(unitData);
                        facingRight.Add(unit.IsRight);
                    }
                }
            }

            List<Units.UnitData> bigData = new List<Units.UnitData>();
            List<Units.UnitData> smallData = new List<Units.UnitData>();
            List<bool> bigFacing = new List<bool>();
            List<bool> smallFacing = new List<bool>();

            bigData.AddRange(dataLeft);
            bigFacing.AddRange(facingLeft);
            if (fighterUnitsLeft.Count > 1)
            {
                smallData.AddRange(dataLeft);
                smallFacing.AddRange(facingLeft);
            }

            bigData.AddRange(dataRight);
            bigFacing.AddRange(facingRight);
            if (fighterUnitsRight.Count > 1)
            {
                smallData.AddRange(dataRight);
                smallFacing.AddRange(facingRight);
            }

            // list content becomes: big portraits, small portraits, small backgrounds
            List<Units.UnitData> unitsData = new List<Units.UnitData>();
            List<bool> facingData = new List<bool>();
            List<bool> backgroundData = new List<bool>();
            List<Geom2d.Size> portraitSizes = new List<Geom2d.Size>();

            unitsData.AddRange(bigData);
            facingData.AddRange(bigFacing);
            unitsData.AddRange(smallData);
            facingData.AddRange(smallFacing);
            unitsData.AddRange(smallData);
            facingData.AddRange(smallFacing);

            for (int i = 0; i < unitsData.Count; ++i)
            {
                if (i < bigData.Count)
                {
                    backgroundData.Add(false);
                    portraitSizes.Add(HeroPortraitBigWidget.portraitSize);
                }
                else
                {
                    if (i < bigData.Count + smallData.Count)
                    {
                        backgroundData.Add(false);
                    }
                    else
                    {
                        backgroundData.Add(true);
                    }
                    portraitSizes.Add(HeroPortraitSmallWidget.portraitSize);
                }
            }

            var snapshots = HeroPortraitHelper.DrawHeroPortraits(portraitSizes, unitsData, facingData, backgroundData);

            var bigSnapshots = snapshots.GetRange(0, bigData.Count);
            var smallSnapshots = snapshots.GetRange(bigData.Count, smallData.Count);
            var smallBackgrounds = snapshots.GetRange(bigData.Count + smallData.Count, smallData.Count);

            var teamList = new List<GeometrySnapshot>();
            var teamListSmall = new List<GeometrySnapshot>();
            var backgroundListSmall = new List<GeometrySnapshot>();
            var teamListRight = new List<GeometrySnapshot>();
            var teamListSmallRight = new List<GeometrySnapshot>();
            var backgroundListSmallRight = new List<GeometrySnapshot>();

            teamList.AddRange(bigSnapshots.GetRange(0, fighterUnitsLeft.Count));
            if (fighterUnitsLeft.Count > 1)
            {
                teamListSmall.AddRange(smallSnapshots.GetRange(0, fighterUnitsLeft.Count));
                backgroundListSmall.AddRange(smallBackgrounds.GetRange(0, fighterUnitsLeft.Count));
            }

            teamListRight.AddRange(bigSnapshots.GetRange(fighterUnitsLeft.Count, fighterUnitsRight.Count));
            if (fighterUnitsRight.Count > 1)
            {
                // Small portraits for the right side follow the left side's small ones only when
                // the left side produced any.
                var smallStart = fighterUnitsLeft.Count > 1 ? fighterUnitsLeft.Count : 0;
                teamListSmallRight.AddRange(smallSnapshots.GetRange(smallStart, fighterUnitsRight.Count));
                backgroundListSmallRight.AddRange(smallBackgrounds.GetRange(smallStart, fighterUnitsRight.Count));
            }

            // Both team views receive the same maximum parameter value, the highest across all
            // fighters of both sides.
            int maxChar = Math.Max(_findMaxChar(fighterUnitsLeft), _findMaxChar(fighterUnitsRight));

            _leftTeamView.setHeroes(fighterUnitsLeft, teamList, teamListSmall, backgroundListSmall, maxChar);
            _rightTeamView.setHeroes(fighterUnitsRight, teamListRight, teamListSmallRight, backgroundListSmallRight, maxChar);

            // Each statistic is given its own team first and the opposing team second.
            _leftStatistic.setTeams(left, right);
            _rightStatistic.setTeams(right, left);

            _initStartEffect();
        }

        /// <summary>
        /// Largest maxParamValue among the units' base heroes, and 0 for an empty list.
        /// </summary>
        private int _findMaxChar(List<BattleUnit> units)
        {
            var result = 0;
            foreach (var unit in units)
            {
                result = Math.Max(result, unit.baseHero.maxParamValue());
            }
            return result;
        }

        /// <summary>
        /// Marks the battle finished, notifies battleFinished subscribers, swaps the playback
        /// buttons for rewind and exit, hides the replay marker and tells each team view whether it
        /// won.
        /// </summary>
        public void setWin(int team)
        {
            _isFinished = true;
            if (battleFinished != null)
            {
                battleFinished(this);
            }
            TrySetVisibility(_buttonRewind, true);
            TrySetVisibility(_buttonExit, true);
            TrySetVisibility(_buttonAuto, false);
            TrySetVisibility(_buttonPlay, false);
            TrySetVisibility(_buttonPause, false);
            TrySetVisibility(_buttonEnd, false);

            TrySetVisibility(_buttonAutoSmall, false);
            TrySetVisibility(_buttonPlaySmall, false);
            TrySetVisibility(_buttonPauseSmall, false);
            TrySetVisibility(_buttonEndSmall, false);

            if (_replayAnim != null)
            {
                _replayAnim.StopAnimation();
                _replayAnim.Visible = false;
            }
            if (_replayCorner != null)
            {
                _replayCorner.Visible = false;
            }

            if (_leftTeamView != null)
            {
                _leftTeamView.setWin(team == BattleSerializer.BattleSerializer.TEAM_LEFT);
            }

            if (_rightTeamView != null)
            {
                _rightTeamView.setWin(team == BattleSerializer.BattleSerializer.TEAM_RIGHT);
            }
        }

        public void setLeftViewUnit(BattleUnit unit)
        {
            _leftView.setUnit(unit);
        }

        public void setRightViewUnit(BattleUnit unit)
        {
            _rightView.setUnit(unit);
        }

        /// <summary>
        /// Requires the team view spawned by setBattleType. Calling this before startBattle would
        /// find it null.
        /// </summary>
        public void setLeftActiveUnit(BattleUnit unit)
        {
            _leftTeamView.setActiveUnit(unit);
        }

        public void setRightActiveUnit(BattleUnit unit)
        {
            _rightTeamView.setActiveUnit(unit);
        }

        /// <summary>
        /// Called at battle start. The replay marker shows only when this is not the first view. On
        /// first view a stored hero flag is set and the GUI is locked until win, failure or
        /// destroy. The managed controls are then configured for interactive or playback mode.
        /// </summary>
        public void onStart()
        {
            needToUpdateGeometry = true;

            _leftView.onStart();
            _rightView.onStart();
            if (_replayAnim != null)
            {
                _replayAnim.StartAnimation();
                _replayAnim.Visible = !_firstView;
            }
            if (_replayCorner != null)
            {
                _replayCorner.Visible = !_firstView;
            }
            if (_firstView)
            {
                var storedHeroData = GameData.storedHeroData;
                storedHeroData.addFlag(12, true);

                _LockGui();
            }

            this._updateManagedBatteControlsVisibility();
        }

        /// <summary>
        /// Opens a two-sided statistics hint at the last touch position of the given area.
        /// </summary>
        private void _ShowStatisticHint(TouchAreaWidget widget)
        {
            var form = Widget.Spawn<TwoWayStatsHintForm>();
            form.Init(_leftStatistic, _rightStatistic);
            form.SetHintedPos(widget.LastTouchPos);
        }

        /// <summary>
        /// Fills the four statistics rows. In each row the larger side is coloured (red for damage
        /// and best hit, green for healing, a fixed colour for abilities) and the other side is
        /// white. Equal values leave both sides white.
        /// </summary>
        private void _UpdateStatistic()
        {
            _stat_total_dmg_left.Text = _leftStatistic.Damage.ToString();
            _stat_total_dmg_right.Text = _rightStatistic.Damage.ToString();
            if (_leftStatistic.Damage > _rightStatistic.Damage)
            {
                _stat_total_dmg_left.TextColor = UnityEngine.Color.red;
                _stat_total_dmg_right.TextColor = UnityEngine.Color.white;
            }
            else if (_leftStatistic.Damage < _rightStatistic.Damage)
            {
                _stat_total_dmg_left.TextColor = UnityEngine.Color.white;
                _stat_total_dmg_right.TextColor = UnityEngine.Color.red;
            }
            else
            {
                _stat_total_dmg_left.TextColor = UnityEngine.Color.white;
                _stat_total_dmg_right.TextColor = UnityEngine.Color.white;
            }

            _stat_total_heal_left.Text = _leftStatistic.Heal.ToString();
            _stat_total_heal_right.Text = _rightStatistic.Heal.ToString();
            if (_leftStatistic.Heal > _rightStatistic.Heal)
            {
                _stat_total_heal_left.TextColor = UnityEngine.Color.green;
                _stat_total_heal_right.TextColor = UnityEngine.Color.white;
            }
            else if (_leftStatistic.Heal < _rightStatistic.Heal)
            {
                _stat_total_heal_left.TextColor = UnityEngine.Color.white;
                _stat_total_heal_right.TextColor = UnityEngine.Color.green;
            }
            else
            {
                _stat_total_heal_left.TextColor = UnityEngine.Color.white;
                _stat_total_heal_right.TextColor = UnityEngine.Color.white;
            }

            _stat_max_dmg_left.Text = _leftStatistic.BestHit.ToString();
            _stat_max_dmg_right.Text = _rightStatistic.BestHit.ToString();
            if (_leftStatistic.BestHit > _rightStatistic.BestHit)
            {
                _stat_max_dmg_left.TextColor = UnityEngine.Color.red;
                _stat_max_dmg_right.TextColor = UnityEngine.Color.white;
            }
            else if (_leftStatistic.BestHit < _rightStatistic.BestHit)
            {
                _stat_max_dmg_left.TextColor = UnityEngine.Color.white;
                _stat_max_dmg_right.TextColor = UnityEngine.Color.red;
            }
            else
            {
                _stat_max_dmg_left.TextColor = UnityEngine.Color.white;
                _stat_max_dmg_right.TextColor = UnityEngine.Color.white;
            }

            _stat_abil_left.Text = _leftStatistic.Abilities.ToString();
            _stat_abil_right.Text = _rightStatistic.Abilities.ToString();
            if (_leftStatistic.Abilities > _rightStatistic.Abilities)
            {
                _stat_abil_left.TextColor = Common.Convert.ToColor(1297151u);
                _stat_abil_right.TextColor = UnityEngine.Color.white;
            }
            else if (_leftStatistic.Abilities < _rightStatistic.Abilities)
            {
                _stat_abil_left.TextColor = UnityEngine.Color.white;
                _stat_abil_right.TextColor = Common.Convert.ToColor(1297151u);
            }
            else
            {
                _stat_abil_left.TextColor = UnityEngine.Color.white;
                _stat_abil_right.TextColor = UnityEngine.Color.white;
            }
        }

        /// <summary>
        /// The play buttons unpause. The pause buttons warn when an interactive battle has no pause
        /// seconds left, but still record the request and call PauseBattle, where _togglePause
        /// refuses to pause.
        /// </summary>
        private void _onPlayPause(ButtonWidget button)
        {
            if (button == null)
            {
                return;
            }

            if (button == _buttonPlay || button == _buttonPlaySmall)
            {
                this._togglePause(false);
            }
            else if (button == _buttonPause || button == _buttonPauseSmall)
            {
                if (battleController.battleProviderControl.IsInteractive && remainingPauseSeconds < 1)
                {
                    var message = MessageForm.Warning();
                    message.setMessageText("BATTLE_PAUSE_TIME_ELAPSED");
                }

                _pausedPrev = true;
                this.PauseBattle();
            }
        }

        /// <summary>
        /// Taps only act on first view. After the main tutorial, a tap always toggles pause. Before
        /// it, a tap pauses a running battle and records _pausedPrev, and a later tap resumes only
        /// while _pausedPrev is still set, so a pause with _pausedPrev false is not lifted by
        /// tapping.
        /// </summary>
        private void _onHintTouched(TouchAreaWidget area)
        {
            if (!this.IsFirstView())
            {
                return;
            }

            if (area == null)
            {
                return;
            }

            if (area == _hintArea)
            {
                // доиграть гачага до конца
                if (TutorialForm.isMainTutorialFinished)
                {
                    _togglePause(!_paused);
                }
                else if (!_paused || _pausedPrev)
                {
                    _togglePause(!_paused);
                    _pausedPrev = _paused;
                }
            }
        }

        /// <summary>
        /// Pauses only while the battle is unfinished and the controller reports it is in battle. A
        /// missing controller counts as not in battle.
        /// </summary>
        public void PauseBattle()
        {
            if (!this._isFinished && (battleController?.IsInBattle()).GetValueOrDefault())
            {
                _togglePause(true);
            }
        }

        /// <summary>
        /// Unpauses and forgets that the pause was requested by the user.
        /// </summary>
        public void UnPauseBattle()
        {
            _togglePause(false);
            _pausedPrev = false;
        }

        private void _onPlayClick(ButtonWidget widget)
        {
            if (_isFinished)
            {
                rewindBattle();
            }
        }

        /// <summary>
        /// Fast-forwards the controller to the end and unpauses, so the result appears without
        /// waiting for playback.
        /// </summary>
        private void _onForwardClick(ButtonWidget obj)
        {
            this.battleController.moveToEnd();
            this._togglePause(false);
        }

        /// <summary>
        /// Shares only after the battle has finished. One share locks sharing for the rest of this
        /// form's session and updates the persisted count.
        /// </summary>
        private void _onShareChatClick(ButtonWidget widget)
        {
            if (_isFinished)
            {
                GameCore.ChatClient.ShareBattle(_battleId);
				lockChatShareSessionState();
            }
        }

        /// <summary>
        /// Runs once a second. The budget counts down only while paused in an interactive battle
        /// after the main tutorial. For example, 60 seconds of pause bring it from 60 to 0, at
        /// which point the battle unpauses by itself.
        /// </summary>
        private void _processPauseTime()
        {
            if (this._paused &&
                this.battleController.battleProviderControl.IsInteractive &&
                TutorialForm.isMainTutorialFinished &&
                remainingPauseSeconds > 0)
            {
                remainingPauseSeconds--;
                _messagePauseText.Text = TextManager.Singleton.ParseAndFormat("BATTLE_PAUSE_MESSAGE", remainingPauseSeconds);

                if (remainingPauseSeconds < 1)
                {
                    this._togglePause(false);
                }
            }
        }

        /// <summary>
        /// In interactive battles after the main tutorial, an empty budget disables both pause
        /// buttons and rejects any pause request, while an unpause still goes through. The caption
        /// switches between the countdown text and the saved original. The flag, button visibility,
        /// controller pause and pause message then follow the result.
        /// </summary>
        private void _togglePause(bool pause)
        {
            if (battleController.battleProviderControl.IsInteractive && TutorialForm.isMainTutorialFinished)
            {
                if (remainingPauseSeconds < 1)
                {
                    _buttonPause.SetState(ButtonWidget.State.Disabled);
                    _buttonPauseSmall.SetState(ButtonWidget.State.Disabled);

                    if (pause)
                    {
                        return;
                    }
                }

                _messagePauseText.Text = pause
                    ? TextManager.
                        Singleton.
                        ParseAndFormat("BATTLE_PAUSE_MESSAGE", remainingPauseSeconds)
                    : backupPauseText;
            }

            _paused = pause;
            TrySetVisibility(_buttonPlay, _paused);
            TrySetVisibility(_buttonPause, !_paused);
            TrySetVisibility(_buttonPlaySmall, _paused);
            TrySetVisibility(_buttonPauseSmall, !_paused);
            if (battleController != null)
            {
                battleController.pause(_paused);
                _messagePause.Visible = _paused;
            }
        }

        /// <summary>
        /// Starts the background from the abilities widget's height when that widget is visible,
        /// then grows it to the reward height plus 30. The reward block becomes visible only when
        /// the resize completes.
        /// </summary>
        public void animateWinMessage()
        {
            this._reward.UpdateView(true);
            if (_managedAbilities.Visible)
            {
                _center_text_bg.Height = _managedAbilities.Height;
            }
            _center_text_bg.Visible = true;
            _center_text_bg.ResizeTo(_reward.Height + 30, (w) =>
            {
                this._reward.Visible = true;
            });
        }

        /// <summary>
        /// If the background is already shown, it animates to the statistics height plus 30 and
        /// reveals the panel at the end. Otherwise it snaps to that height and shows the panel at
        /// once.
        /// </summary>
        public void animateStatistics()
        {
            this._statistics.UpdateView(true);
            if (_center_text_bg.Visible)
            {
                if (_managedAbilities.Visible)
                {
                    _center_text_bg.Height = _managedAbilities.Height;
                }
                _center_text_bg.Visible = true;
                _center_text_bg.ResizeTo(_statistics.Height + 30, (w) => {
                    this._statistics.Visible = true;
                });
            }
            else
            {
                _center_text_bg.Visible = true;
                _center_text_bg.Height = _statistics.Height + 30;
                this._statistics.Visible = true;
            }
        }

        public void hideWinMessage()
        {
            TrySetVisibility(_winMessage, false);
            TrySetVisibility(_winReward, false);
            TrySetVisibility(_winItemRewardText, false);
        }

        /// <summary>
        /// Banner text is the statistic reward (fame, experience, influence) followed by the reward
        /// data text, separated by a space when both exist. Items go to their own widget, hidden
        /// when there are none. Callers here pass a non-null rewardData, since buildItems is called
        /// on it unconditionally. An empty text hides the reward block.
        /// </summary>
        public void setWinMessageReward(BattleSerializer.StatisticSerializer stat, RewardData rewardData)
        {
            var rewardStr = string.Empty;
            if (stat != null)
            {
                rewardStr = getRewardString(stat.Exp, stat.Fame, stat.Influence);
            }

            if (rewardData != null)
            {
                var rewardDataStr = rewardData.buildText(GameRender.IconSize.BIG, false, false, " ", "<br>", true);
                if (rewardDataStr.Length > 0)
                {
                    if (rewardStr.Length > 0)
                    {
                        rewardStr += " ";
                    }
                    rewardStr += rewardDataStr;
                }
            }
            _winRewardText.Text = rewardStr;

            var itemsRewardData = rewardData.buildItems(true, true, " ", GameRender.IconSize.BIG);
            if (!string.IsNullOrEmpty(itemsRewardData))
            {
                _winItemRewardText.Text = itemsRewardData;
                _winItemRewardText.setItems(rewardData.getItems());
                _winItemRewardText.Visible = true;
            }
            else
            {
                _winItemRewardText.Visible = false;
            }

            if (string.IsNullOrEmpty(rewardStr))
            {
                _winReward.Visible = false;
            }
        }

        public void showMoneyReward(bool show)
        {
            if (_rewardText != null)
            {
                _rewardText.Visible = show;
            }
        }

        private void setRewardText(string rewardStr)
        {
            _rewardText.Text = rewardStr;
        }

        /// <summary>
        /// Reads the global BattleController.instance rather than the attached controller. The text
        /// is stored in every case, but it is shown only for non-interactive battles with a
        /// non-empty message.
        /// </summary>
        public void setBattleInfoMessage(string message)
        {
            if (_battle_info_text != null)
            {
                var battleController = BattleController.instance;
                var controller = battleController.battleProviderControl;
                var isInteractiveControl = controller.IsInteractive;

                _battle_info_text.Visible = !isInteractiveControl && !string.IsNullOrEmpty(message);
                _battle_info_text.Text = message;
            }
        }

        public void showRewardLeft(bool show)
        {
            if (_rewardLeft != null)
            {
                _rewardLeft.Visible = show;
            }
        }

        public void showRewardRight(bool show)
        {
            if (_rewardRight != null)
            {
                _rewardRight.Visible = show;
            }
        }

        public void setRewardLeftStat(BattleSerializer.StatisticSerializer stat)
        {
            setRewardLeftStat(stat.Exp, stat.Fame, stat.Influence);
        }

        /// <summary>
        /// Hides the panel's text and image when every amount is 0. Otherwise the image is sized to
        /// the text plus 10, with a minimum of 40, and centred in the panel. For example, text
        /// width 80 and panel width 200 give width 90 and X 55.
        /// </summary>
        public void setRewardLeftStat(int exp, int fame, int influence)
        {
            var rewardStr = getRewardString(exp, fame, influence);
            if (string.IsNullOrEmpty(rewardStr))
            {
                _rewardLeftText.Visible = false;
                _rewardLeftImage.Visible = false;
            }
            else
            {
                _rewardLeftText.Visible = true;
                _rewardLeftImage.Visible = true;
                _rewardLeftText.Text = rewardStr;

                var textSize = _rewardLeftText.GetTextSize();
                _rewardLeftImage.Width = Math.Max(40f, textSize.Width + 10f);
                _rewardLeftImage.X = (_rewardLeft.Width - _rewardLeftImage.Width) / 2f;
            }
        }

        public void setRewardRightStat(BattleSerializer.StatisticSerializer stat)
        {
            setRewardRightStat(stat.Exp, stat.Fame, stat.Influence);
        }

        public void setRewardRightStat(int exp, int fame, int influence)
        {
            var rewardStr = getRewardString(exp, fame, influence);
            if (string.IsNullOrEmpty(rewardStr))
            {
                _rewardRightText.Visible = false;
                _rewardRightImage.Visible = false;
            }
            else
            {
                _rewardRightText.Visible = true;
                _rewardRightImage.Visible = true;
                _rewardRightText.Text = rewardStr;

                var textSize = _rewardRightText.GetTextSize();
                _rewardRightImage.Width = Math.Max(40f, textSize.Width + 10f);
                _rewardRightImage.X = (_rewardRight.Width - _rewardRightImage.Width) / 2f;
            }
        }

        /// <summary>
        /// Joins the non-zero amounts in the order fame, experience, influence, coloured with big
        /// icons and separated by single spaces. All zeros give an empty string.
        /// </summary>
        private string getRewardString(int exp, int fame, int influence)
        {
            var separator = " ";
            var iconSize = GameRender.IconSize.BIG;
            var rewardStr = string.Empty;
            if (fame != 0)
            {
                if (rewardStr.Length > 0)
                {
                    rewardStr += separator;
                }
                rewardStr += GameRender.getColoredReward(fame, GameRender.CurrencyType.GLORY, iconSize);
            }
            if (exp != 0)
            {
                if (rewardStr.Length > 0)
                {
                    rewardStr += separator;
                }
                rewardStr += GameRender.getColoredReward(exp, GameRender.CurrencyType.EXP, iconSize);
            }
            if (influence != 0)
            {
                if (rewardStr.Length > 0)
                {
                    rewardStr += separator;
                }
                rewardStr += GameRender.getColoredReward(influence, GameRender.CurrencyType.INFLUENCE, iconSize);
            }

            return rewardStr;
        }

        /// <summary>
        /// Truncates each name to fit the width of its start-message label.
        /// </summary>
        public void setStartEffectNames(string left, string right)
        {
            TextHelper.truncateTextToWidth(left, (int)_startLeftText.Width, _startLeftText);
            TextHelper.truncateTextToWidth(right, (int)_startRightText.Width, _startRightText);
        }

        public void showStartEffect(bool show)
        {
            _startAnimation.Visible = show;
        }

        /// <summary>
        /// Each call adds the completion handler again before starting the animation, so repeated
        /// calls accumulate handlers.
        /// </summary>
        public void startStartEffect(Action<Animation.AnimableWidget> onAnimationCompleted)
        {
            _startAnimation.animationCompleted += onAnimationCompleted;
            _startAnimation.StartAnimation();
        }

        private void _clearStartEffect()
        {
            _startAnimation.StopAnimation();
        }

		/// <summary>
		/// Enables sharing for this form's session and refreshes the button immediately, rather
		/// than waiting for the next per-second tick.
		/// </summary>
		public void showShareButtons()
		{
			_buttonShareChat.Visible = true;
			_isChatShareSeccionCanUse = true;
			
			this.updateChatShareButtonState();
		}
		
		/// <summary>
		/// Locks sharing for this form, records the share in the persisted counters, then refreshes
		/// the button.
		/// </summary>
		private void lockChatShareSessionState()
		{
			_isChatShareSessionLocked = true;
			setChatShare();
			updateChatShareButtonState();
		}
		
		/// <summary>
		/// Runs on show and once a second. While the session can share, the global lock applies
		/// when the count has reached the limit and fewer than 300 seconds have passed since the
		/// last share, and the remaining time is shown. For example, count 3 and 100 seconds
		/// elapsed give (300 - 100) × 1000 = 200000 ms. The timeout label and button state are
		/// derived from all three flags.
		/// </summary>
		private void updateChatShareButtonState()
		{
			if (_isChatShareSeccionCanUse && !_isChatShareSessionLocked)
			{
				int timeoutShare = (int)(DateTime.Now - _lastChatShare).TotalSeconds;
				
				_isChatShareGlobalLocked = _chatShareCount >= _chatShareCountLimit && timeoutShare < _chatShareTimeout;

				if (_isChatShareGlobalLocked)
				{
					var currentTimeout = ((_chatShareTimeout - timeoutShare) * 1000L);

					_timeoutShareChat.Text = TextHelper.MakeTimeDiff(GameUtils.Utils.truncateTime(currentTimeout), true, true, true);
				}
			}

			_timeoutShareChat.Visible = _isChatShareSeccionCanUse && !_isChatShareSessionLocked && _isChatShareGlobalLocked;
			_buttonShareChat.SetState((_isChatShareSeccionCanUse && !_isChatShareSessionLocked && !_isChatShareGlobalLocked) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
		}
		
		/// <summary>
		/// Loads the persisted share count and last share time. The time is stored in seconds and
		/// converted through milliseconds. A stored time of 0 means nothing has been shared. When
		/// the last share fell on a different day of the year from today, the count and time are
		/// reset and saved as zero.
		/// </summary>
		private void _initShareLockState()
		{
			_chatShareCount = GameSettings.GetChatShareCount();
			int lastShareTime = GameSettings.GetChatShareLastTime();
			_lastChatShare = LogicSession.UnixTimeToDateTime(lastShareTime * 1000L);

			var currentDateTime = DateTime.Now;
			
			if (lastShareTime != 0 && _lastChatShare.DayOfYear != currentDateTime.DayOfYear)
			{
					_chatShareCount = 0;
					_lastChatShare = DateTime.MinValue;
					GameSettings.SetChatShare(_chatShareCount, 0);
			}
		}
		
		/// <summary>
		/// Counts the share and saves the current time as Unix seconds rounded to the nearest
		/// second. For example, 1500 ms becomes 1.5 seconds, then 2.0 after adding 0.5, which
		/// truncates to 2.
		/// </summary>
		private void setChatShare()
		{
			_chatShareCount++;
			_lastChatShare = DateTime.Now;
			var currentTime = LogicSession.DateTimeToUnixTime(_lastChatShare) / 1000d;
			var rounded = (int)(currentTime + 0.5);
			GameSettings.SetChatShare(_chatShareCount, rounded);
		}

        public void SetLeftBuffs(int[] buffsArr)
        {
            setBuffs(_leftItemBuffsWidget, buffsArr);
        }

        public void SetRightBuffs(int[] buffsArr)
        {
            setBuffs(_rightItemBuffsWidget, buffsArr);
        }

        /// <summary>
        /// Resizes the slot widget to the number of buff ids and fills each slot from the item
        /// prototype for that id. A null array clears all slots.
        /// </summary>
        private void setBuffs(BattleItemBuffsSlotWidget buffs, int[] buffsArr)
        {
            if (buffsArr != null)
            {
                var size = buffsArr.Length;
                buffs.resize(size);
                for (int i = 0; i < buffsArr.Length; ++i)
                {
                    var item = GameData.getItemProto(buffsArr[i]);
                    buffs.getSlot(i).init(item);
                }
            }
            else
            {
                buffs.resize(0);
            }
        }

        /// <summary>
        /// Disables the close button and both escape routes while locked, and restores them when
        /// unlocked.
        /// </summary>
        void Lock(bool Lock)
        {
            _buttonCloseForm.SetState(Lock ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);

            EscapeByTap = !Lock;
            EscapeByKey = !Lock;
        }

        /// <summary>
        /// Closing via the exit or close buttons restores both the map and the last main form. The
        /// Close override restores only the map.
        /// </summary>
        void _closeBattleForm() {
            DestroyBattle(true, true); 
        }

        protected override void Close() {
            DestroyBattle(true, false);
        }

        /// <summary>
        /// _needStoreForm is cleared when a defeat link leads elsewhere, so Store skips history.
        /// _formStored is set by Store and tells _clear to leave the provider intact for the
        /// restore action.
        /// </summary>
        bool _needStoreForm = true;
        bool _formStored = false;

        /// <summary>
        /// Captures everything needed to re-show this battle and returns an action that reopens it
        /// through BattleController.showBattle, jumping straight to the end. It returns null when
        /// storing is disabled.
        /// </summary>
        protected override History.RestoreAction Store()
        {
            if (!_needStoreForm)
            {
                return null;
            }

            var info = getBattleProvider();
            var battleId = getBattleId();
            var firstView = FirstView;
            var forView = getViewMode();
            var questId = getQuestId();
            var extraData = getBattleExtraData();

            _formStored = true;

            return new History.RestoreAction(
                () =>
                {
                    BattleController.showBattle(
                        battle: info,
                        battleId: battleId,
                        isFirst: firstView,
                        // если просмотр непервый, то бой будет честный, но запущенный в режиме просмотра
                        // в реальности, никакой принципиальной разницы между просмотром первым или нет нет, кроме того
                        // что первый учитывает квесты, но раз уровень востановлен, то изменений не будет
                        isView: forView,
                        battleExtraData: extraData,
                        questId: questId,
                        toEnd: true
                    );

                    return true;
                }
            );
        }
    }
}
