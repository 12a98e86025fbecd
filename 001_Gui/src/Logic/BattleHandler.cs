/*
 * Turns server replies for enemy search, hero fights and NPC fights into game UI, and loads
 * recorded battles for playback. _fight and fightNPC check fights, energy and stars on the client,
 * send a start query and set _delayStartBattle. The matching reply handler then does one of three
 * things: it shows the escaped-enemy dialog, starts a managed battle that advances one server step
 * at a time, or downloads a recorded battle through getBattleFromServer. A downloaded battle is
 * decoded in onBattleLoad and shown by _showBattle. Static fields carry context from a request to
 * its later reply, and most failure paths end in _battleFormsStopWaitOnFail so waiting forms are
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Network;
using Common;

namespace Logic
{
    public class BattleHandler : AbstractHandler
    {
        /// <summary>
        /// fight charges COWARD_FIGHT_ENERGY_COST only when it retries the hero stored in
        /// lastCowardHeroId and FIGHT_ENERGY_COST otherwise; fightNPC always checks
        /// FIGHT_ENERGY_COST.
        /// </summary>
        public const int FIGHT_ENERGY_COST = 2;
        public const int COWARD_FIGHT_ENERGY_COST = 1;
        public const string QUEST_FLAG = "qst";

        /// <summary>
        /// These sub-command names are bound to handlers in the constructor; BATTLE_START and
        /// BATTLE_NPC_START answer the "battle.hero_start" and "battle.npc_start" queries sent by
        /// _fight and fightNPC.
        /// </summary>
        public const string BATTLE_FIND = "find";
        public const string BATTLE = "battle";
        public const string BATTLE_NPC_START = "npc_start";
        public const string BATTLE_NPC_STEP = "npc_step";

        public const string BATTLE_START = "hero_start";
        public const string BATTLE_STEP = "hero_step";

        public const int MAX_TRY_COUNT = 5;

        /// <summary>
        /// REQ_GET_BATTLE is the wait-indicator key shown before a download; onBattleLoad and
        /// onBattleLoadFail hide it with the same key.
        /// </summary>
        private const string REQ_GET_BATTLE = "getBattle";
        /// <summary>
        /// This is a separate key for the one-second delayed start, so hiding it does not touch the
        /// REQ_GET_BATTLE indicator.
        /// </summary>
        private const string DELAY_SHOW_BATTLE = "delay_show_battle";

        public BattleHandler(NetworkClient client) : base(client)
        {
            // The static instance always points at the most recently constructed handler.
            BattleHandler.instance = this;

            _registerHandler(BATTLE_FIND, _handleBattleFind);
            _registerHandler(BATTLE, _handleBattle);
            _registerHandler(BATTLE_NPC_START, _handleBattleNpcStart);
            _registerHandler(BATTLE_NPC_STEP, _handleBattleNpcStep);

            _registerHandler(BATTLE_START, _handleBattleStart);
            _registerHandler(BATTLE_STEP, _handleBattleNextStep);

            // A failed step on either battle type passes null into _nextStepManagedBattle, so the
            // battle controller still receives a step call.
            _registerFailHandler(BATTLE_NPC_STEP, _handleBattleStepFail);
            _registerFailHandler(BATTLE_STEP, _handleBattleStepFail);
        }
        
        public static BattleHandler instance;

        /// <summary>
        /// Set to the defender's id when that defender escapes, so a retry against the same hero
        /// costs COWARD_FIGHT_ENERGY_COST. It is reset to 0 once a real battle starts.
        /// </summary>
        private static int lastCowardHeroId = 0;

        /// <summary>
        /// These hold the energy and fight use from the last start reply, and onBattleLoad sets
        /// both back to zero.
        /// </summary>
        private static int _dec_energy;
        private static int _dec_fight;
        /// <summary>
        /// Written after a fight request is sent, then read and cleared at the top of onBattleLoad,
        /// so it affects one battle load only.
        /// </summary>
        private static bool _delayStartBattle;
        /// <summary>
        /// Holds the NPC from the pending fightNPC call, so the NPC can be told the result when the
        /// battle ends.
        /// </summary>
        private static AbstractData _extNotifyData;
        /// <summary>
        /// The open relax countdown window, or null when none is open.
        /// </summary>
        private static Gui.MessageForm relax;

        /// <summary>
        /// Hides the send wait indicator and refreshes hero data before choosing an action by error
        /// code. Codes that have their own purchase or relax UI return true at once, which skips
        /// the generic error, the form unlock and the base handler. BATTLE_DEFENDED_TIMEOUT
        /// refreshes the attack timer and then still shows the error and unlocks the forms, but it
        /// returns true without calling the base handler.
        /// </summary>
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            bool retFlag = false;

            Gui.WaitForm.hide("send:battle");
            GameData.storedHeroData.checkForUpdate();

            eErrors code = getErrorCode(evt);
            switch (code)
            {
                case eErrors.BUSY_AT_SOMEWHERE:
                    Log.e("eErrors.BUSY_AT_SOMEWHERE");
                    break;
                case eErrors.BATTLE_DEFENDED_TIMEOUT:
                    Gui.FindEnemyForm screen = Gui.FindEnemyForm.getScreen();
                    if (screen != null)
                        screen.requestAttackTime();
                    retFlag = true;
                    break;
                case eErrors.BATTLE_NO_ENGERGY:
                    Gui.MessageForm.BuyEnergy(TextManager.Singleton.ParseAndFormat("ERR_NOT_ENOUGH_ENERGY_FOR_BATTLE"));
                    return true;
                case eErrors.BATTLE_NO_FIGHTS:
                    Gui.MessageForm.BuyFights(TextManager.Singleton.ParseAndFormat("ERR_NOT_ENOUGH_FIGHTS"));
                    return true;
                case eErrors.BATTLE_NOT_ENOUGH_MONEY:
                    showError(code, true, true);
                    return true;
                case eErrors.BATTLE_ATTACK_TIMEOUT:
                    showRelaxWnd();
                    return true;
                default:
                    break;
            }

            _battleFormsStopWaitOnFail();
            
            showError(code);

            // retFlag is set only for BATTLE_DEFENDED_TIMEOUT; every other code that reaches this
            // line is passed on to the base handler.
            return retFlag ? true : base.handleFail(cmd, subCmd, evt);
        }

        /// <summary>
        /// Unlocks enemy search and ends the battle quest form's wait, so neither screen stays
        /// blocked after a failed request.
        /// </summary>
        private static void _battleFormsStopWaitOnFail()
        {
            Gui.FindEnemyForm.UnlockSearch();
            Gui.BattleQuestForm.StopWaitingForBattle();
        }

        /// <summary>
        /// When either list is present, a null hero list is replaced by an empty one, so
        /// GameData.searchResult and the form always get a list. The npcs list is passed on
        /// unchanged and may be null. When both lists are missing, a warning is shown and the forms
        /// are released.
        /// </summary>
        private void _handleBattleFind(NetworkEventResponse evt)
        {
            ProtocolModels.BattleFindResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleFindResponseProtocolModel>();
            if (model.heroes != null || model.npcs != null)
            {
                if (model.heroes == null)
                {
                    model.heroes = new List<ProtocolModels.BattleFindHeroProtocolModel>();
                }

                GameData.searchResult = model.heroes;
                Gui.FindEnemyForm.initHeroes(model.heroes, model.npcs, model.blockCoward);                
            }
            else
            {
                Gui.MessageForm.Warning("SEARCH_NO_MATHES");
                _battleFormsStopWaitOnFail();
            }
        }
        
        /// <summary>
        /// Works like _handleBattleStart, with two differences: the escaped hero is looked up
        /// synchronously through GameData.getHero(targetId), and managed battle data is not
        /// handled.
        /// </summary>
        private void _handleBattle(NetworkEventResponse evt)
        {
            ProtocolModels.BattleStartResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleStartResponseProtocolModel>();

            // Switches on locally a battle condition that the server granted for free.
            if (model.freeConditionId != 0)
            {
                BattleCondition condition = GameData.getCondition(model.freeConditionId.GetValueOrDefault());
                if (condition != null)
                {
                    condition.enabled = true;
                    GameData.waitingCall(() => { });
                }
            }

            int targetId = model.defenderId;

            _dec_energy = model.energy.GetValueOrDefault();

            // The defender escaped. The dialog lets the player retry, and a confirmed close calls
            // fight(targetId, true). lastCowardHeroId is set further down, before the dialog can
            // close, so that retry is charged the coward cost.
            if (model.cowardice != null &&
                model.cowardice.GetValueOrDefault() == true)
            {
                bool isRetry = model.reTry.GetValueOrDefault();

                Gui.EscapingEnemyDialog escapeWindow = Gui.Widget.Spawn<Gui.EscapingEnemyDialog>();
                escapeWindow.IsRetry = isRetry;

                var searchHeroList = Gui.FindEnemyFormData.Data;
                SearchHero searchHero = null;
                if (searchHeroList != null)
                {
                    // An entry from the current search results is preferred over the stored hero
                    // data for the dialog's portrait.
                    object foundObj = searchHeroList.Find((itm) => { return (itm is SearchHero) && (itm as SearchHero).id == targetId; });
                    searchHero = foundObj as SearchHero;
                }
                escapeWindow.Hero = (searchHero != null) ? (UnitRenderData)searchHero : (UnitRenderData)GameData.getHero(targetId);
                escapeWindow.Closed += new Action<bool>((bool dialogResult) =>
                {
                    if (dialogResult && targetId > 0)
                        fight(targetId, true);
                    else
                        _battleFormsStopWaitOnFail();
                });

                GameData.storedHeroData.checkForUpdate();

                lastCowardHeroId = targetId;
            }
            else if (model.battleData != null && model.battleData.battleId != 0)
            {
                _dec_fight = 1;
                lastCowardHeroId = 0;

                object battleExtraData = _getPvpData();
                getBattleFromServer(model.battleData.battleId, model.battleData.first.GetValueOrDefault(), battleExtraData);
            }
            // The new escape chance reaches the find screen whichever branch ran above.
            if (model.cowardResult != null)
            {
                Gui.Form form = Gui.FindEnemyForm.getScreen();
                if (form != null)
                {
                    (form as Gui.FindEnemyForm).updateCowardice(targetId,
                        model.cowardResult.cowardChance, model.cowardResult.reTry);
                }
            }
        }

        /// <summary>
        /// With managed data the battle plays step by step at once. Otherwise a recorded battle is
        /// downloaded; when battleData is missing the id is 0, and _getBattleFromServer treats that
        /// as a failure and releases the forms. After either path the NPC result check runs.
        /// </summary>
        private void _handleBattleNpcStart(NetworkEventResponse evt)
        {
            ProtocolModels.BattleNpcResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleNpcResponseProtocolModel>();
            if (model == null)
                return;

            int battleId = (model.battleData != null) ? model.battleData.battleId : 0;
            bool first = (model.battleData != null) ? model.battleData.first.GetValueOrDefault() : false;

            if (model.managedBattleData != null)
            {
                _startManagedBattle(battleId, 0, model.managedBattleData, true);
            }
            else
            {
                object battleExtraData = _getPvpData();
                getBattleFromServer(battleId, first, battleExtraData);
            }

            onCheckFightResultNPC(model);
        }
        
        /// <summary>
        /// Feeds the next managed step to the controller when step data is present. The
        /// end-of-fight check runs either way, so a reply with no managed data also counts as a
        /// finished fight.
        /// </summary>
        private void _handleBattleNpcStep(NetworkEventResponse evt)
        {
            ProtocolModels.BattleNpcResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleNpcResponseProtocolModel>();
            if (model == null)
                return;

            if (model.managedBattleData != null)
            {
                _nextStepManagedBattle(model.managedBattleData);
            }

            onCheckFightResultNPC(model);
        }

        /// <summary>
        /// Returns GameData.pvp only when it is initialised and prgdlt is positive; otherwise it
        /// returns null.
        /// </summary>
        private static object _getPvpData()
        {
            object battleExtraData = null;
            if (GameData.pvp.isInited() && GameData.pvp.prgdlt > 0)
                battleExtraData = GameData.pvp;
            return battleExtraData;
        }

        /// <summary>
        /// Every public overload funnels into _getBattleFromServer. Only viewBattleFromServer sets
        /// forView, and only the int questId overload passes a quest id.
        /// </summary>
        public static void getBattleFromServer(int battleId)
        {
            getBattleFromServer(battleId, false);
        }

        /// <summary>
        /// A call with just an id and a bool resolves here with forPvp false, so no PvP data is
        /// attached.
        /// </summary>
        public static void getBattleFromServer(int battleId, bool first, bool forPvp = false)
        {
            getBattleFromServer(battleId, first, forPvp ? _getPvpData() : null);
        }

        public static void getBattleFromServer(int battleId, bool first, object battleExtraData)
        {
            _getBattleFromServer(battleId, first, false, battleExtraData, 0);
        }

        public static void getBattleFromServer(int battleId, bool first, int questId)
        {
            _getBattleFromServer(battleId, first, false, null, questId);
        }

        public static void viewBattleFromServer(int battleId)
        {
            _getBattleFromServer(battleId, false, true, null, 0);
        }

        /// <summary>
        /// A battleId of 0 releases the forms before any wait indicator is shown. An empty URL
        /// hides the indicator and releases the forms. The download callback sends empty data or
        /// any exception to onBattleLoadFail, and compression comes from the server config, falling
        /// back to false when GameCore.Instance is null.
        /// </summary>
        private static void _getBattleFromServer(int battleId, bool firstView, bool forView, object battleExtraData, int questId)
        {
            if (battleId == 0)
            {
                _battleFormsStopWaitOnFail();
                return;
            }

            Gui.WaitForm.show(REQ_GET_BATTLE);

            string url = GameCore.getBattleUrl(battleId);
            if (string.IsNullOrEmpty(url))
            {
                Gui.WaitForm.hide(REQ_GET_BATTLE);
                _battleFormsStopWaitOnFail();
                return;
            }

            GameCore.WwwDownloader.download(url, true, (byte[] data) =>
            {
                try
                {
                    if (data == null || data.Length == 0)
                    {
                        onBattleLoadFail("data not loaded");
                        return;
                    }

                    bool useCompression = GameCore.Instance != null ? GameCore.Instance.ServerConfig.useCompression : false;

                    Log.w("Start battle id = {0}, url = {1}", battleId, url);

                    onBattleLoad(data, useCompression, battleId, firstView, forView, battleExtraData, questId);
                }
                catch (Exception ex)
                {
                    Log.wtf("Exception while start battle", ex);
                    onBattleLoadFail(null);
                }
            });
        }

        /// <summary>
        /// The delay flag is read and cleared first, so it is consumed even when this method
        /// returns early. Next, text error bodies are rejected, the bytes are decoded into a
        /// ManagedBattleData, and the battle is shown now or after a delay once it passes
        /// validation.
        /// </summary>
        public static void onBattleLoad(byte[] data, bool useCompression, int battleId, bool firstView, bool forView, object battleExtraData, int questId)
        {
            bool delayStartBattle = _delayStartBattle;

            _delayStartBattle = false;

            Gui.WaitForm.hide(REQ_GET_BATTLE);
            if (data == null)
            {
                _battleFormsStopWaitOnFail();
                return;
            }

            string dataStr = Encoding.UTF8.GetString(data);
            if (!string.IsNullOrEmpty(dataStr))
            {
                // Server error pages arrive as text bodies; any of these substrings aborts with a
                // battle-not-found message.
                if (dataStr.Contains("not-found") || dataStr.Contains("Cannot GET") || dataStr.Contains("Bad Gateway"))
                {
                    Log.e("Battle download failed: {0}", dataStr);
                    Gui.MessageForm.Error("ERR_BATTLE_NOT_FOUND");
                    GameData.storedHeroData.checkForUpdate();
                    _battleFormsStopWaitOnFail();
                    return;
                }
            }

            var input = new BattleSerializer.ObjectInput();
            if (!input.init(data, useCompression, (useCompression) ? 2 : 0))
            {
                string resStr = (useCompression) ? "ERR_BATTLE_INVALID_COMPRESSION" : "ERR_BATTLE_INVALID_DATA";
                Gui.MessageForm.Warning(resStr);
                GameData.storedHeroData.checkForUpdate();
                _battleFormsStopWaitOnFail();
                return;
            }

            // A downloaded battle is complete: it is marked as started, finished and not managed.
            ManagedBattleData battleBuffer = new ManagedBattleData();
            battleBuffer.isBattleStart = true;
            battleBuffer.isBattleFinished = true;
            battleBuffer.isBattleManaged = false;
            battleBuffer.splitCommandNum = -1;
            battleBuffer.battleData = new BattleSerializer.BattleSerializer();
            battleBuffer.battleData.readExternal(input);

            var battle = new Battle.BattleDataProvider(Battle.BattleController.instance, battleBuffer, false);
            Log.d("Battle ID: {0}\nBattle protocol version: {1}\nCurrent protocol version: {2}",
                battleId, battle.Version.ToString(), BattleSerializer.SerializeHelper.CurrentVersion());

            bool isValidBattleData = battle.IsValid;

            if (isValidBattleData)
            {
                if (!delayStartBattle)
                {
                    _showBattle(battleId, firstView, forView, battleExtraData, questId, battle);
                }
                else
                {
                    // The first delegate adds each frame's deltaTime to time and returns true
                    // while the total is under delay_timout. The second delegate hides the delay
                    // indicator and shows the battle. For example, with 0.02 s per call the
                    // condition turns false after 50 calls.
                    float time = 0f;
                    float delay_timout = 1f;
                    Gui.WaitForm.show(DELAY_SHOW_BATTLE);

                    Gui.ContinuousInvoke.Enqueue(() =>
                    {
                        time += UnityEngine.Time.deltaTime;
                        return time < delay_timout;
                    }, () =>
                    {
                        Gui.WaitForm.hide(DELAY_SHOW_BATTLE);

                        _showBattle(battleId, firstView, forView, battleExtraData, questId, battle);
                    });
                }
            }
            else
            {
                _battleFormsStopWaitOnFail();
            }

            // The counters are cleared whether or not the battle was shown.
            if (_dec_energy != 0 || _dec_fight != 0)
            {
                _dec_energy = 0;
                _dec_fight = 0;
            }
        }

        /// <summary>
        /// Refreshes the attack timer on the find screen if it is open, then hands the battle to
        /// BattleController. If the controller does not show it, an error appears, hero data is
        /// refreshed and the forms are released.
        /// </summary>
        private static void _showBattle(int battleId, bool firstView, bool forView, object battleExtraData, int questId, Battle.BattleDataProvider battle)
        {
            Gui.FindEnemyForm screen = Gui.FindEnemyForm.getScreen();
            if (screen != null)
                screen.requestAttackTime();

            bool isShown = Battle.BattleController.showBattle(battle, battleId, firstView, forView, battleExtraData, questId, false);

            if (!isShown)
            {
                Gui.MessageForm.Error("ERR_BATTLE_INVALID_DATA");
                GameData.storedHeroData.checkForUpdate();
                _battleFormsStopWaitOnFail();
            }
        }

        /// <summary>
        /// On the exception path msg is null, so only the user-facing error appears and nothing
        /// more is logged here.
        /// </summary>
        private static void onBattleLoadFail(string msg)
        {
            Gui.WaitForm.hide(REQ_GET_BATTLE);

            Gui.MessageForm.Error("ERR_BATTLE_URL_FAIL");
            if (!string.IsNullOrEmpty(msg))
            {
                Log.e("Error loading battle: {0}", msg);
            }
            GameData.storedHeroData.checkForUpdate();
            _battleFormsStopWaitOnFail();
        }

        /// <summary>
        /// Example: after hero 42 escapes, lastCowardHeroId is 42, so fight(42, true) checks the
        /// hero's energy against 1. Any other id is checked against 2.
        /// </summary>
        public static bool fight(int heroId, bool delayStartBattle)
        {
            return _fight(heroId, null, lastCowardHeroId == heroId ? COWARD_FIGHT_ENERGY_COST : FIGHT_ENERGY_COST, 0, delayStartBattle, null, null, null, null);
        }

        /// <summary>
        /// The two revenge entry points differ only in simpleRevenge (null or true) and in the
        /// extra shield and battle fields that simple revenge forwards.
        /// </summary>
        public static bool war_revenge(int heroId, List<int> revengeIds, int energyPrice, int starsPrice)
        {
            return _fight(heroId, revengeIds, energyPrice, starsPrice, false, null, null, null, null);
        }

        public static bool simple_revenge(int heroId, List<int> revengeIds, int energyPrice, int starsPrice,
                                        bool? ignoreShield, int? revengeBattleId, bool? revengeForBestRobbery)
        {
            return _fight(heroId, revengeIds, energyPrice, starsPrice, false, true, ignoreShield, revengeBattleId, revengeForBestRobbery);
        }

        /// <summary>
        /// Checks fights, then energy, then stars. The first check that fails opens the matching
        /// shop, releases the forms and returns false without sending anything. _delayStartBattle
        /// is stored only after a successful send, and onBattleLoad reads it when the reply's
        /// battle download finishes.
        /// </summary>
        private static bool _fight(int heroId, List<int> revengeIds, int energyPrice, int starsPrice, bool delayStartBattle,
                                bool? simpleRevenge, bool? ignoreShield, int? revengeBattleId, bool? revengeForBestRobbery)
        {
            HeroData hero = GameData.hero;
            if (hero.fights <= 0)
            {
                Gui.Widget.Spawn<Gui.LicenseShopForm>();
                _battleFormsStopWaitOnFail();
                return false;
            }

            if (hero.energy < energyPrice)
            {
                Gui.Widget.Spawn<Gui.StaminaShopForm>();
                _battleFormsStopWaitOnFail();
                return false;
            }

            if (hero.stars < starsPrice)
            {
                Gui.MessageForm.BuyStars(Strings.GetErrorTag(eErrors.CLUB_INSUFFICIENT_STARS));
                _battleFormsStopWaitOnFail();
                return false;
            }

            GameData.storedHeroData.setUpdateFlags(12, true);

            var model = new ProtocolModels.BattleStartRequestProtocolModel();
            model.targetId = heroId;
            model.regionId = GameData.curFightRegion.RegionId;
            model.revengeIds = revengeIds;
            model.simpleRevenge = simpleRevenge;
            model.ignoreShield = ignoreShield;
            model.revengeBattleId = revengeBattleId;
            model.revengeForBestRobbery = revengeForBestRobbery;
            GameCore.NetworkClient.SendQuery("battle.hero_start", model, true, 15d);

            _delayStartBattle = delayStartBattle;

            return true;
        }

        /// <summary>
        /// Any earlier NPC is cleared first, so a failed check leaves nothing to notify. NPC fights
        /// always check FIGHT_ENERGY_COST and check no stars. The NPC is stored after sending so
        /// that onCheckFightResultNPC can report back to it.
        /// </summary>
        public static bool fightNPC(NPCSearchData npc, bool delayStartBattle)
        {
            HeroData hero = GameData.hero;
            _extNotifyData = null;

            if (hero.fights <= 0)
            {
                Gui.Widget.Spawn<Gui.LicenseShopForm>();
                _battleFormsStopWaitOnFail();
                return false;
            }

            if (hero.energy < FIGHT_ENERGY_COST)
            {
                Gui.Widget.Spawn<Gui.StaminaShopForm>();
                _battleFormsStopWaitOnFail();
                return false;
            }

            GameData.storedHeroData.setUpdateFlags(12, true);

            var model = new ProtocolModels.BattleNpcRequestProtocolModel();
            model.regionId = GameData.curFightRegion.RegionId;
            model.npcId = npc.num;
            GameCore.NetworkClient.SendQuery("battle.npc_start", model, true, 15d);

            _delayStartBattle = delayStartBattle;

            _extNotifyData = npc;

            return true;
        }

        /// <summary>
        /// The fight counts as ended when there is no managed data, as for a downloaded battle, or
        /// when the managed data is marked finished. _extNotifyData is then cleared, so the NPC is
        /// notified at most once per fightNPC call.
        /// </summary>
        private static void onCheckFightResultNPC(ProtocolModels.BattleNpcResponseProtocolModel protocol)
        {
            if (protocol == null)
                return;

		    // When fight ended
            if (protocol.managedBattleData == null || protocol.managedBattleData.isBattleFinished)
            {
                NPCSearchData npc = _extNotifyData as NPCSearchData;
                if (npc != null)
                {
                    npc.isBattleResultKnown = true;
                    npc.battleRes = protocol.winner.GetValueOrDefault();
                    npc.notify();
                }

                _extNotifyData = null;
            }
        }

        //--------------------------- Relax Handling ---------------------------
        public static void showRelaxWnd()
        {
            if (relax != null)
                relax.pressActionButton();
            relax = Gui.MessageForm.Warning();

            // The remaining time is shown in the colour 0x800000 next to the timeout message.
            relax.setMessageText("ERR_FIGHT_RELAX_TIMEOUT", Gui.FormattedText.getColored(relaxText(GameCore.LogicSession.serverTime), 0x800000));
            relax.resizeToText();

            relax.setAction(delegate(bool b)
            {
                LogicSession.serverTimeEvent -= onRelaxTime;
                BattleHandler.relax = null;
            }, "LABEL_OK");

            LogicSession.serverTimeEvent += onRelaxTime;
        }

        /// <summary>
        /// Negative remaining time is clamped, so -3 seconds is shown as 0 followed by the
        /// localised seconds label.
        /// </summary>
        static string relaxText(DateTime stm)
        {
            int relaxSec = GameData.hero.getRelaxTimeSec(stm);
            if (relaxSec < 0)
                relaxSec = 0;
            return relaxSec + " " + TextManager.Singleton.ParseAndFormat("SEC");
        }

        /// <summary>
        /// Each server time tick updates the countdown text. Once no relax time remains, the
        /// window's action button is pressed, which runs the action set in showRelaxWnd.
        /// </summary>
        public static void onRelaxTime(DateTime tm)
        {
            if (relax != null)
            {
                int relaxSec = GameData.hero.getRelaxTimeSec(tm);
                if (relaxSec > 0)
                {
                    relax.setMessageText("ERR_FIGHT_RELAX_TIMEOUT", "<color=800000>" + relaxText(tm) + "</color>");
                    relax.resizeToText();
                }
                else
                {
                    relax.pressActionButton();
                }
            }
        }

        /// <summary>
        /// Reply to battle.hero_start. If the escaped hero is not in the search results, it is
        /// fetched asynchronously before the dialog opens. Managed battle data is checked before a
        /// downloadable battle id.
        /// </summary>
        private void _handleBattleStart(NetworkEventResponse evt)
        {
            ProtocolModels.BattleStartResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleStartResponseProtocolModel>();
            if (model == null)
                return;

            if (model.freeConditionId != 0)
            {
                BattleCondition condition = GameData.getCondition(model.freeConditionId.GetValueOrDefault());
                if (condition != null)
                {
                    condition.enabled = true;
                    GameData.waitingCall(() => { });
                }
            }

            int targetId = model.defenderId;

            _dec_energy = model.energy.GetValueOrDefault();

            if (model.cowardice != null && 
                model.cowardice.GetValueOrDefault() == true)
            {
                bool isRetry = model.reTry.GetValueOrDefault();

                // searchHero is captured by startDialog, so the dialog sees a hero that is
                // assigned after the lambda is built, including one that arrives in the callback.
                UnitRenderData searchHero = null;
                Action startDialog = new Action(() =>
                {
                    Gui.EscapingEnemyDialog escapeWindow = Gui.Widget.Spawn<Gui.EscapingEnemyDialog>();
                    escapeWindow.IsRetry = isRetry;
                    escapeWindow.Hero = searchHero;
                    escapeWindow.Closed += new Action<bool>((bool dialogResult) =>
                    {
                        if (dialogResult && targetId > 0)
                            fight(targetId, true);
                        else
                            _battleFormsStopWaitOnFail();
                    });
                });

                var searchHeroList = Gui.FindEnemyFormData.Data;
                if (searchHeroList != null)
                {
                    object foundObj = searchHeroList.Find((itm) => { return (itm is SearchHero) && (itm as SearchHero).id == targetId; });
                    searchHero = foundObj as UnitRenderData;
                }

                if (searchHero != null)
                {
                    startDialog();
                }
                else
                {
                    // The dialog opens from this callback, which may run after the rest of this
                    // method, including the lastCowardHeroId update.
                    GameData.getHero(targetId, (Event e) => 
                    {
                        searchHero = e.owner as UnitRenderData;
                        startDialog();
                        return true;
                    }, true);
                }

                GameData.storedHeroData.checkForUpdate();

                lastCowardHeroId = targetId;
            }
            else if (model.managedBattleData != null)
            {
                _dec_fight = 1;
                lastCowardHeroId = 0;
                // Without battleData the managed battle is started with id 0; the quest id is 0
                // and the fight is not an NPC fight.
                _startManagedBattle((model.battleData != null) ? model.battleData.battleId : 0, 0, model.managedBattleData, false);
            }
            else if (model.battleData != null && model.battleData.battleId != 0)
            {
                _dec_fight = 1;
                lastCowardHeroId = 0;

                object battleExtraData = _getPvpData();
		        getBattleFromServer(model.battleData.battleId, model.battleData.first.GetValueOrDefault(), battleExtraData);
            }
            if (model.cowardResult != null)
            {
                Gui.Form form = Gui.FindEnemyForm.getScreen();
                if (form != null)
                {
                    (form as Gui.FindEnemyForm).updateCowardice(targetId,
                        model.cowardResult.cowardChance, model.cowardResult.reTry);
                }
            }
        }

        private void _handleBattleNextStep(NetworkEventResponse evt)
        {
            ProtocolModels.BattleStartResponseProtocolModel model = evt.GetModel<ProtocolModels.BattleStartResponseProtocolModel>();
            if (model != null)
            {
                _nextStepManagedBattle(model.managedBattleData);
            }
        }

        /// <summary>
        /// Passing null still calls BattleNextStep, so the controller is told about the failed
        /// step.
        /// </summary>
        private void _handleBattleStepFail(NetworkEventResponse evt, string msg, eErrors code)
        {
            _nextStepManagedBattle(null);
        }

        /// <summary>
        /// Null data is only logged, and the forms are not released. Otherwise the parsed battle is
        /// marked managed and shown with firstView and forView set and no quest id.
        /// </summary>
        private static void _startManagedBattle(int battleId, int questId, ProtocolModels.ManagedBattleDataProtocolModel managedBattleData, bool isNPC)
        {
            if (managedBattleData == null)
            {
                Log.e("Battle start processing error");
                return;
            }

            ManagedBattleData managedBattle = new ManagedBattleData();
            managedBattle.parse(managedBattleData);

            managedBattle.isBattleManaged = true;
            Battle.BattleDataProvider battleDataProvider = new Battle.BattleDataProvider(Battle.BattleController.instance, managedBattle, isNPC);

            object battleExtraData = _getPvpData();
            _showBattle(battleId, true, true, battleExtraData, 0, battleDataProvider);
        }

        /// <summary>
        /// Null data is logged but BattleNextStep is still called with null. A false result from
        /// the controller is only logged.
        /// </summary>
        private static void _nextStepManagedBattle(ProtocolModels.ManagedBattleDataProtocolModel managedBattleData)
        {
            ManagedBattleData managedBattle = null;

            if (managedBattleData != null)
            {
                managedBattle = new ManagedBattleData();
                managedBattle.parse(managedBattleData);
            }
            else
                Log.e("Battle step error");

            if (!Battle.BattleController.instance.BattleNextStep(managedBattle))
            {
                Log.e("Battle step processing error");
            }
        }
    }
}
