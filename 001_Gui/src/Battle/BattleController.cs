/*
 * Plays back a battle visually from the command stream of a BattleDataProvider. A single instance
 * is built first and loads the portrait settings. showBattle stores the provider and asks
 * BattleArenaForm to build the arena, which is then registered through attachBattleArena.
 * initBattleData routes the provider's new units into createUnit, picks the current heroes and
 * queues a start command. Each Quant call then advances the commands, starts the queued unit
 * actions, pans the arena toward the acting hero and ticks every unit. moveToEnd switches to a
 * fast view that completes all commands and snaps the units in parseToEnd. clear resets the shared
 * state between battles, including the buff and hint tables.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

using BattleSerializer;
using Logic;
using Gui;
using Common;

namespace Battle
{
    /// <summary>
    /// Derives from EventDispatcher so that listeners can receive GameEvent.HeroChanged when the
    /// current hero of either side changes.
    /// </summary>
    public class BattleController : EventDispatcher
    {

        #region Singleton
        /// <summary>
        /// Every construction overwrites this reference, and the static showBattle fails while it
        /// is still null.
        /// </summary>
        public static BattleController instance = null;
        public BattleController(bool debug)
        {
            instance = this;
            // Two empty slots are created so the hero list can be assigned by index for both team
            // sides. Assigning into an empty List through the indexer would throw.
            _currentHeroes.Add(null);
            _currentHeroes.Add((BattleUnit)null);
            // The settings are copied into static HeroPortrait fields, so they apply to every
            // portrait and not only to this controller.
            _loadConfig();
        }
        #endregion
        /// <summary>
        /// Remains null until attachBattleArena runs. _showBattle refuses to start while it is set,
        /// and most arena calls are skipped when it is null.
        /// </summary>
        public BattleArenaForm battleArena { get; private set; } 
        private BattleDataProvider _battle;
        private bool _isBattle;
        /// <summary>
        /// When set, Quant ignores the start delay and tries to finish all commands at once.
        /// </summary>
        private bool _fastView;
        /// <summary>
        /// Units are keyed by unit.Id. getUnit only looks up ids in the range 0 to Count-1.
        /// </summary>
        private Dictionary<int, BattleUnit> _allUnits = new Dictionary<int, BattleUnit>(4);
        /// <summary>
        /// Each team list is created on demand by createUnit. leftTeam and rightTeam use the
        /// dictionary indexer, so they throw if that side has no units yet.
        /// </summary>
        private Dictionary<int, List<BattleUnit>> _teams = new Dictionary<int, List<BattleUnit>>(2);
        private List<BattleUnit> _currentHeroes = new List<BattleUnit>(2);
        private Dictionary<int, BuffInf> _buffs = new Dictionary<int, BuffInf>();
        /// <summary>
        /// Each hint is created once per buff id and then updated in place by setBuffHint.
        /// </summary>
        private Dictionary<int, HintData> _buffHints = new Dictionary<int, HintData>();
        //------------

        private const string BATTLE_RESOURCE_NAME = "battle";
        //------------------------------
        public event System.Action OnStartCommandFinish;
        public IBattleProviderControl battleProviderControl
        {
            get { return _battle; }
        }
        public BattleDataProvider battleProvider
        {
            get { return _battle; }
        }
        public UnitProvider battleUnitProvider
        {
            get { return _battle.UnitProvider; }
        }
        /// <summary>
        /// Returns false when no controller exists or the arena could not be created. When toEnd is
        /// true, the battle switches to fast view right after the arena is made.
        /// </summary>
        static public bool showBattle(BattleDataProvider battle, int battleId, bool isFirst, bool isView, 
            object battleExtraData, int questId, bool toEnd)
        {
            if (instance == null)
            {
                Log.e("Battle controller not exists");
                return false;
            }
            bool ok = instance._showBattle(battle, battleId, isFirst, isView, battleExtraData, questId);
            if (ok && toEnd) {
                instance.moveToEnd();
            }
            return ok;
        }
        /// <summary>
        /// The provider is stored before the arena form is created, and a second arena is rejected
        /// while one is attached.
        /// </summary>
        private bool _showBattle(BattleDataProvider battle, int battleId, bool isFirst, bool isView, 
            object battleExtraData, int questId)
        {
            if (battleArena != null)
            {
                Log.e("Battle arena allready exists");
                return false;
            }
            _battle = battle;
            return BattleArenaForm.createArenaForm(this, battle, battleId, isFirst, isView, battleExtraData, questId);
        }
        internal void forceDestroyBattle()
        {
            if (battleArena == null)
                return;

            // Has no effect when no arena is attached.
            battleArena.DestroyBattle( false, false );
        }
        public bool BattleNextStep(Logic.ManagedBattleData stepData)
        {
            if (_battle != null)
            {
                // While this global flag is set, the step is parked in GuiSystem.mBattleData
                // instead of being appended, and true is still returned. Without a provider the
                // result is false.
                if (GuiSystem.mForceServerLatency) {

                    GuiSystem.mBattleData = stepData;

                    return true;
                }
                return _battle.AppendBattleStage(stepData);
            }
            return false;
        }
        internal void PauseBattle()
        {
            if (battleArena == null)
                return;

            battleArena.PauseBattle();
        }
        #region Battle Arena control
        public void attachBattleArena(BattleArenaForm _arena)
        {
            battleArena = _arena;
        }
        public void deattachBattleArena()
        {
            battleArena = null;
        }
        #endregion
        //------------------------------
        public bool IsInBattle()
        {
            return _isBattle;
        }
        private void resetCommandStream()
        {
            // Dereferences _battle, so clear cannot run before a provider has been set.
            _battle.ResetCommandStream();
            _isBattle = false;

        }
        public void CompleteCommand(BattleCommand cmd)
        {
            // A command that is no longer current is ignored, so a late callback cannot complete a
            // newer command.
            if (cmd != null && _battle.CurCommand == cmd)
            {
                _battle.CompleteCommand();
            }
        }
        //------------------------------
        public bool IsActiveCommand(BattleCommand cmd)
        {
            return cmd != null && cmd == _battle.CurCommand;
        }
        //------------------------------
        private UnitAction _popAction()
        {
            BattleCommand cmd = _battle.CurCommand;
            if (cmd == null || cmd.actions.Count == 0)
                return null;

            UnitAction action = cmd.actions[0];
            cmd.actions.RemoveAt(0);
            return action;
        }
        //------------------------------
        private void StartNextAction()
        {
            UnitAction action = _popAction();
            if (action == null) return;
            _battle.CurCommand.curAction = action;

            action.owner.stopCurAction(true);
            action.owner.startAction(action);
        }
        //------------------------------
        #region Config
        private void _loadConfig()
        {
            XmlNode xBattle = ResourceLoader.loadDataXml( BattleController.BATTLE_RESOURCE_NAME );
            if (xBattle == null)
            {
                Log.e("{0}.xml not loaded", BATTLE_RESOURCE_NAME);
                return;
            }
            foreach (XmlNode xNode in xBattle.ChildNodes)
            {
                switch (xNode.Name)
                {
                    case "portrait":
                        XmlHelper.tryGetAsDouble(xNode, "zoom", ref HeroPortrait.PORTRAIT_ZOOM);
                        XmlHelper.tryGetAsDouble(xNode, "dx", ref HeroPortrait.PORTRAIT_DX);
                        XmlHelper.tryGetAsDouble(xNode, "dy", ref HeroPortrait.PORTRAIT_DY);
                        break;
                }
            }
        }
        #endregion
        #region Init
        //------------------------------
        internal void clear()
        {
            resetCommandStream();
            _isBattle       = false;
            _fastView       = false;

            _teams.Clear();
            foreach (KeyValuePair<int, BattleUnit> pair in _allUnits)
            {
                BattleUnit unit = pair.Value;
                unit.clear();
            }
            _allUnits.Clear();
            _currentHeroes[0] = null;
            _currentHeroes[1] = null;
            _buffs.Clear();
            _buffHints.Clear();

            _isBattle       = false;
            _fastView       = false;
            _startTimer     = 0;

            UnitAction.clearInstanceNum();
            BattleCommand.clearInstanceNum();
        }
        //------------------------------
        public BattleUnit getUnit(int unitId)
        {
            if (_allUnits.Count == 0)
            {
                Log.e("Units container not inited");
                return null;
            }

            BattleUnit unit = null;
            if (unitId >= 0 && unitId < _allUnits.Count)
            {
                if (!_allUnits.TryGetValue(unitId, out unit))
                    Log.e("Incorrect index of battle unit: {0}", unitId);
            }
            return unit;
        }
        //------------------------------
        public bool initBattleData(BattleDataProvider battle, StartBattleEffect effect)
        {
            battle.UnitProvider.OnNewUnit = (unit, teamId) => createUnit(teamId, unit, GameRender.customizer);
            battleArena.initTeams(this.leftTeam(), this.rightTeam());
            _selectCurrentHeroes();
            _addStartCommand(effect);

            battleArena.onStart();

            _startBattle();
            return true;
        }
        //---------------------------------
        private void _startBattle()
        {
            // Runs while _isBattle is still false, so only the units and the arena are ticked. It
            // then opens a start delay of one unit of dTime before commands are processed.
            Quant(0);
            _isBattle = true;
            _startTimer = 1;
        }
        //------------------------------
        public List<BattleUnit> leftTeam()
        {
            return _teams[(int)BattleUnit.TeamSide.LeftTeam];
        }
        public List<BattleUnit> rightTeam()
        {
            return _teams[(int)BattleUnit.TeamSide.RightTeam];
        }
        public BattleUnit leftHero()
        {
            return _currentHeroes[(int)BattleUnit.TeamSide.LeftTeam];
        }
        public BattleUnit rightHero()
        {
            return _currentHeroes[(int)BattleUnit.TeamSide.RightTeam];
        }
        public void markBattleFinished()
        {
            foreach (KeyValuePair<int, BattleUnit> it in _allUnits)
            {
                it.Value.isBattleFinished = true;
            }
        }
        //------------------------------
        private void _selectCurrentHeroes()
        {
            BattleUnit h1 = leftTeam()[0];
            BattleUnit h2 = rightTeam()[0];

            if (h1 == null || h2 == null) return;
            h1.load();
            h2.load();

            _currentHeroes[0] = h1;
            _currentHeroes[1] = h2;
            dispatchEvent(new Logic.Event(GameEvent.HeroChanged));
        }
        //------------------------------
        public void setCurrentHero(BattleUnit hero)
        {
            if (hero == null) return;
            BattleUnit oldHero = _currentHeroes[hero.teamId];
            _currentHeroes[hero.teamId] = hero;
            if (oldHero != hero)
                dispatchEvent(new Logic.Event(GameEvent.HeroChanged));
        }
        //------------------------------
        private void _addStartCommand(StartBattleEffect effect)
        {

            BattleUnit leftHero  = _currentHeroes[(int)BattleUnit.TeamSide.LeftTeam];
            BattleUnit rightHero = _currentHeroes[(int)BattleUnit.TeamSide.RightTeam];
            if (leftHero != null && rightHero != null)
            {
                leftHero.SetCurPos(-300, 0);
                rightHero.SetCurPos(300, 0);
            }
            StartCmd cmd = new StartCmd(this, 0xffff, leftHero, rightHero, null,
                                        delegate {
                                            if(this.OnStartCommandFinish != null) {
                                                this.OnStartCommandFinish();
                                                this.OnStartCommandFinish = null;
                                            }
                                        }
                                        );

            cmd.setEffect(effect);
            _battle.SetStartCommand(cmd);
        }
        #endregion

        #region Units
        /// <summary>
        /// Builds the render data for the unit type, creates the BattleUnit and registers it in its
        /// team list and in _allUnits. Hero render data is only set when a customizer is given. A
        /// null data returns null, and a duplicate unit Id makes the Add throw.
        /// </summary>
        public BattleUnit createUnit(int teamId, UnitSerializer data, Units.UnitCustomizer customizer)
        {
            if (data == null) return null;

            BattleUnit.InitData initData = new BattleUnit.InitData();
            if (data.Type == (int)UnitSerializer.UnitType.Hero)
            {
                if (customizer != null)
                {
                    customizer.reset();
                    HeroSerializer heroData = data as HeroSerializer;
                    customizer.unpackUnitData(heroData.Sex, heroData.Equip, heroData.Colors);
                    initData.unitData = customizer.unitData;
                    initData.resId = HeroLook.getResID(heroData.Sex);
                    // The size of a hero is fixed here and is not read from its data.
                    initData.size = 82;
                }
            }
            else if (data.Type == (int)UnitSerializer.UnitType.Pet)
            {
                PetSerializer petData = data as PetSerializer;
                PetProto proto = GameData.getItemProto(petData.ProtoId) as PetProto;

                initData.resId = petData.ResId;
                initData.size = proto.size;
                initData.speed = proto.speed;
            }
            else if (data.Type == (int)UnitSerializer.UnitType.NPC)
            {
                NPCSerializer npcData = data as NPCSerializer;
                NPCProto proto = GameData.getNpc(npcData.ProtoId);
                if (proto != null)
                { 
                    if (npcData.NameId != 0) {
                        npcData.Name = GameData.getNpcName(npcData.NameId);
                    } else {
                        npcData.Name = proto.name;
                    }
                
                    initData.size = proto.size;
                    initData.speed = proto.speed;
                    if (customizer != null) {
                        
                        short[] equip = null;
                        byte[] equipColors = null;
                        int sex = proto.sex;
                        customizer.reset();
                        // Equipment is generated from the seed even when explicit equipment is
                        // used below.
                        UnitRenderData renderData = GameData.generateNpcEquip(npcData.EquipId, npcData.EquipSeed);
                        // The priority is the explicit Equip and Colors first, then the generated
                        // render data (which also replaces the sex), then the proto's own
                        // equipment.
                        if (npcData.Equip != null && npcData.Colors != null)
                        {
                            //Для npc supernova, там генарируется конкретная экипировка.
                            equip = npcData.Equip;
                            equipColors = npcData.Colors;
                        }
                        else if (renderData != null)
                        {
                            sex = renderData.sex;
                            equip = renderData.equip;
                            equipColors = renderData.colors;
                        }
                        else if (proto.hasEquip())
                        {
                            equip = proto.equip;
                            equipColors = proto.equipColors;
                        }
                        // newCustomize only runs when both arrays were found. Otherwise the
                        // customizer keeps its reset state.
                        if (equip != null && equipColors != null)
                        {
                            customizer.newCustomize();
                            customizer.unpackUnitData(sex, equip, equipColors);

                        }
                        initData.unitData = customizer.unitData;
                        initData.resId = proto.icon;
                    }
                }
            }

            BattleUnit unit = new BattleUnit();
            unit.init(teamId, _battle.UnitProvider.GetUnitHandler(data), initData);
            //
            List<BattleUnit> team = null;
            if (!_teams.TryGetValue(teamId, out team))
            {
                team = new List<BattleUnit>(2);
                _teams.Add(teamId, team);
            }
            team.Add(unit);
            _allUnits.Add(unit.Id, unit);

            // The customizer is reset again so the next unit starts from a clean state.
            if (customizer != null) customizer.reset();

            // Hidden units are tracked and ticked but never attached to the arena.
            if (battleArena != null && data.Visible)
                battleArena.attachUnit(unit);


            return unit;
        }
        #endregion

        #region Quant
        /// <summary>
        /// Does nothing for commands while paused or before the battle starts, but the units and
        /// the arena are still ticked every call.
        /// </summary>
        public void Quant(double dTime)
        {
            if (_isBattle)
            {
                // For example, after _startBattle sets 1 and each call passes 0.25, the first
                // three calls return here. On the fourth call the timer reaches 0 and commands
                // proceed.
                _startTimer -= dTime;
                if ((!_fastView) && (_startTimer > 0))
                {
                    return;
                }

                if (_battle.IsCurCommandCompleted)
                {
                    // If CompleteAllCommands returns false in fast view, the next command is
                    // applied normally instead.
                    if (_fastView && _battle.CompleteAllCommands())
                    {
                        parseToEnd();
                    }
                    else
                    {
                        _battle.ApplyNextCommand(false, StartNextAction);
                    }
                }
                { // Arena and team movement on hero atack movement
                    BattleCommand cmd = _battle.CurCommand;
                    if (cmd != null)
                    {
                        BattleUnit lHero = _currentHeroes[0];
                        BattleUnit rHero = _currentHeroes[1];
                        if (battleArena != null && cmd.owner != null && lHero != null && rHero != null)
                        {

                            // On move arena
                            if (cmd.owner.IsLeft)
                                lHero = cmd.owner;
                            else
                                rHero = cmd.owner;

                            // With heroes at -100 and 300 the center is 200. With an arena width
                            // of 1000 the arena moves by 1.3 × 200 / 1000 = 0.26, and symmetric
                            // heroes give 0.
                            float center = rHero.CurPos.x + lHero.CurPos.x;
                            float invWidth  = battleArena.BattleBack.ArenaSize.width;
                            const float k = 1.3f;
                            battleArena.moveArena(k * center / invWidth);
                        }

                        // Once the running action has ended, either the next queued action starts
                        // or the command is marked complete.
                        if (cmd.curAction == null)
                        {
                            if (cmd.actions.Count > 0)
                                StartNextAction();
                            else
                                CompleteCommand(cmd);
                        }
                    }
                }

            }
            
            foreach (KeyValuePair<int, List<BattleUnit>> team in _teams)
            {
                if (team.Value != null)
                    foreach (BattleUnit unit in team.Value)
                        unit.Quant();
            }//foreach
            if (battleArena != null) battleArena.Quant(dTime);
            if (battleArena != null) battleArena.GoToNextAnimFrame();
        }
        #endregion
        //------------------------------
        public void pause(bool val)
        {
            // Only toggles command processing, so unpausing starts processing even if the battle
            // never started.
            _isBattle = !val;
        }
        //------------------------------
        public void parseToEnd()
        {
            Gui.WaitForm.hide("wait_battle_end");
            foreach (KeyValuePair<int, BattleUnit> it in _allUnits)
            {
                if (it.Value != null)
                    it.Value.SetCurPos(0, 0);
            }

            BattleUnit curHero1 = _currentHeroes[(int)BattleUnit.TeamSide.LeftTeam];
            BattleUnit curHero2 = _currentHeroes[(int)BattleUnit.TeamSide.RightTeam];

            if (curHero1 != null) curHero1.load();
            if (curHero2 != null) curHero2.load();

            _fastView = false;
        }
        //------------------------------
        public void moveToEnd()
        {
            // The wait form is shown only on entering fast view, so repeated calls do not show it
            // again.
            if (!_fastView)
            {
                Gui.WaitForm.show("wait_battle_end");
            }
            _fastView = true;
        }
        //------------------------------
        private double _startTimer;
        //------------------------------
        #region Buffs
        public void addBuff(int bufId, int targetId, int turns)
        {
            // Dictionary.Add throws if the buff id is already present.
            _buffs.Add(bufId, new BuffInf(bufId, targetId, turns));
        }
        /// <summary>
        /// Only ever raises the turn count. For example, a buff with 3 turns extended by 2 stays at
        /// 3, and extended by 5 becomes 5. Unknown ids are ignored.
        /// </summary>
        public void extendBuff(int bufId, int turns)
        {
            BuffInf buf = null;
            _buffs.TryGetValue(bufId, out buf);
            if (buf != null)
                { if (buf.turns < turns)    buf.turns = turns; }
        }
        public void decBuff(int bufId)
        {
            BuffInf buf = null;
            _buffs.TryGetValue(bufId, out buf);
            if (buf != null) buf.dec();
        }
        public int getBuffTurns(int bufId)
        {
            BuffInf buf = null;
            _buffs.TryGetValue(bufId, out buf);
            // Unknown ids report 0 turns.
            return buf != null ? buf.turns : 0;
        }
        public void removeBuff(int bufId)
        {
            _buffs.Remove(bufId);
        }
        public BattleUnit findBuffUnit(int buffId)
        {
            BuffInf info = null;
            _buffs.TryGetValue(buffId, out info);
            // Resolves the target through getUnit, so an out-of-range target id gives null.
            return info != null ? getUnit(info.targetId) : null;
        }
        public HintData getBuffHint(int buffId)
        {
            HintData data = null;
            _buffHints.TryGetValue(buffId, out data);
            return data;
        }
        /// <summary>
        /// A new hint is filled with setData and fires no event. An existing hint is re-parsed and
        /// dispatches HintDataChanged on itself so bound views can refresh.
        /// </summary>
        public HintData setBuffHint(int buffId, Dictionary<string, object> data)
        {
            HintData hintData = getBuffHint(buffId);
            if (hintData == null)
            {
                hintData = new HintData();
                hintData.setData(data);
                _buffHints.Add(buffId, hintData);
            }
            else
            {
                hintData.parseHints(data);
                hintData.dispatchEvent(new Logic.Event(GameEvent.HintDataChanged));
            }
            return hintData;
        }
        #endregion
    }
};//namespace Battle
