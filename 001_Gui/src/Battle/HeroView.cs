/*
 * Binds one side of the battle screen, left or right, to a BattleUnit: HP and MP bars, the ability
 * widget, weapon and pet slots, and buff slots. The caller wires widgets with the chained setter
 * methods and then calls setUnit. setUnit drops the old unit's listeners and cells, subscribes to
 * the new unit's events, and rebuilds slots, buffs and bars. After that, unit events drive the
 * view. HP and mana changes update the bars, buff events add, refresh or remove cells keyed by
 * buff id, and item-effect events reconcile passive effect cells. Enter and leave tween the weapon
 * slots in and out.
 */
using Gui;
using Logic;
using TweenEngine;
using Animations;
using System;
using System.Collections.Generic;

namespace Battle
{
    public class HeroView
    {
        /// <summary>
        /// The right side mirrors weapon cells and buff cells and lays out buff slots inverted.
        /// </summary>
        public enum TypeSide { TYPE_LEFT = 0, TYPE_RIGHT = 1}

        BattleHpBarWidget   _hpBar;
        BattleMpBarWidget   _mpBar;
        BattleAbilityWidget _ability;
        BattleItemsSlotWidget _weaponSlots;
        BattleBuffsSlotWidget _buffSlots;

        /// <summary>
        /// Home X of the weapon slots captured in setWeaponSlots; showItems tweens relative to it
        /// and onStart snaps back to it.
        /// </summary>
        float slotsWeaponX;

        TypeSide _type;
        BattleUnit _battleUnit;

        /// <summary>
        /// Buff cells keyed by buffId; a second add with the same id overwrites the entry, and the
        /// earlier cell is not removed from the slots here.
        /// </summary>
        Dictionary<int, BattleBuffWidget> _buffs;
        /// <summary>
        /// Passive item effect cells, kept apart from buffs and matched by the id returned from
        /// getProtoData.
        /// </summary>
        List<BattleBuffWidget> _effects;

        public HeroView(TypeSide type)
        {
            _type = type;
        }

        /// <summary>
        /// Passing the same unit again does nothing. clear must run while _battleUnit still holds
        /// the old unit, so that its listeners are removed. Passing null leaves the view empty with
        /// fresh buff collections.
        /// </summary>
        public void setUnit(BattleUnit unit)
        {
            if (unit != _battleUnit)
            {
                clear();
                _battleUnit = unit;
                if (unit != null)
                    addListeners();

                initWeapons();
                initBuffs();
                updateBars();

                if (_ability != null)
                    _ability.setUnit(unit);
            }
        }

        /// <summary>
        /// Setters only store widgets and return this for chaining; they do not fill the widgets
        /// from a unit, so call them before setUnit.
        /// </summary>
        public HeroView setBarCtrls(BattleHpBarWidget hp, BattleMpBarWidget mp)
        {
            _hpBar    = hp;
            _mpBar    = mp;
            return this;
        }

        public HeroView setAbilityCtrls(BattleAbilityWidget ability)
        {
           _ability = ability;
            return this;
        }

        /// <summary>
        /// Registers showWeapon as a cell filter, which updateWeapons re-runs through
        /// updateFilters.
        /// </summary>
        public HeroView setWeaponSlots(BattleItemsSlotWidget slot)
        {
            _weaponSlots = slot;
            if (_weaponSlots != null)
            {
                slotsWeaponX = _weaponSlots.X;
                _weaponSlots.addFilter(showWeapon);
            }
            
            return this;
        }

        public HeroView setBuffSlots(BattleBuffsSlotWidget slot)
        {
            _buffSlots = slot;
            if (_buffSlots != null)
                _buffSlots.setInvert(_type == TypeSide.TYPE_RIGHT);
            return this;
        }


        /// <summary>
        /// Tweens the weapon slots 100 units outward when hiding (left side to the left, right side
        /// to the right) and back to home X when showing. For example, a left view with home X 40
        /// hides to -60.
        /// </summary>
        void showItems(bool bShow)
        {
            if (_weaponSlots == null)
                return;

            int delta = (_type == TypeSide.TYPE_LEFT) ? -100 : 100;

            if (bShow == false)
            {
                Tween.To(_weaponSlots, 0, 1).Target(slotsWeaponX + delta).
                    Start(TweenManagerAccessor.Manager());
            }
            else
            {
                Tween.To(_weaponSlots, 0, 1).Target(slotsWeaponX).
                    Start(TweenManagerAccessor.Manager());
            }
        }

        /// <summary>
        /// Returns true only for a weapon that is neither used nor native, or for a pet not yet
        /// summoned; empty cells and other item types give false.
        /// </summary>
        bool showWeapon(BattleItemWidget cell)
        {
            BattleItem bitem = _weaponSlots.getData(cell);
            if (bitem != null)
            {
                if (bitem.type == GameEnum.eItems.ITEM_WEAPON)
                {
                    BattleWeapon weapon = bitem as BattleWeapon;
                    if (!weapon.isUsed && !weapon.isNative)
                        return true;
                }
                else if (bitem.type == GameEnum.eItems.ITEM_PET)
                {
                    BattlePet pet = bitem as BattlePet;
                    if (!pet.isSummoned)
                        return true;
                }
            }
            return false;
        }

        void initWeapons()
        {
            // Returns before resizing when the unit has no weapons.
            if (_weaponSlots == null || _battleUnit == null || _battleUnit.weaponArray.Count == 0)
                return;
            
            int count = _battleUnit.weaponArray.Count;
            _weaponSlots.resize(count);

            // When the serializer is not a HeroSerializer, every cell gets class 0 and level 0.
            BattleSerializer.HeroSerializer heroData = _battleUnit.getSerializer() as BattleSerializer.HeroSerializer;

            for (int i = 0; i < count; ++i)
            {
                BattleItem bitem = _battleUnit.weaponArray[i];
                BattleItemWidget cell = _weaponSlots.getSlot(i);
                if (cell != null)
                {
                    _weaponSlots.setData(cell, bitem);
                    _weaponSlots.setHorsFlip(cell, _type == TypeSide.TYPE_RIGHT);
                    cell.setHeroClass(heroData != null ? heroData.ClassID : 0);
                    cell.setHeroLevel(heroData != null ? heroData.Lvl : 0);
                }
            }

            // Filters run after all data is set, because showWeapon reads each cell's item.
            updateWeapons();
        }

        void initBuffs()
        {
            // The collections are recreated before the unit check, so buff and effect handlers
            // find them non-null after any setUnit, even one with null.
            _buffs   = new Dictionary<int, BattleBuffWidget>();
            _effects = new List<BattleBuffWidget>();
            // Without a unit there are no buffs or passive item effects to show.
            if (_battleUnit == null)
                return;

            foreach (BattleSerializer.BuffSerializer buff in _battleUnit.buffs)
            {
                addBuff(buff);
            }

            // пассивные айтемные эффекты
            setItemEffects(_battleUnit.getItemEffects());
        }

        void addBuff(BattleSerializer.BuffSerializer buff)
        {
            // Without a slot widget no cell is made, so the buff is not tracked and later extend,
            // apply or remove events for its id do nothing.
            if (buff == null || _buffSlots == null) 
                return;

            BattleBuffWidget cell = _buffSlots.addCell();
            if (cell != null && _battleUnit != null)
            {
                // зеркальный баф
                cell.Flip = (_type == TypeSide.TYPE_RIGHT);

                // инициализация бафа
                cell.init(buff, _battleUnit);

                // добавляем в хеш
                _buffs[buff.buffId] = cell;
            }
        }

        void extendBuff(int buffId)
        {
            BattleBuffWidget cell;
            // Unknown ids are ignored; extending triggers the same applyBuff on the cell as the
            // BUFF_APPLIED path.
            if (_buffs.TryGetValue(buffId, out cell) && cell != null)
                cell.applyBuff();
        }

        void removeBuff(int buffId)
        {
            BattleBuffWidget cell;
            if (!_buffs.TryGetValue(buffId, out cell))
                return;
            // The entry leaves the map even when the cell is null or the slot widget is missing.
            _buffs.Remove(buffId);
            if (cell != null && _buffSlots != null)
            {
                removeBuffHandler(cell);
            }
        }

        void removeBuffHandler(BattleBuffWidget slot)
        {
            if (_buffSlots != null)
            {
                _buffSlots.removeCell(slot);
                // Visibility is recomputed after every removal, so the remaining cells update.
                _buffSlots.updateCellsVisibility();
            }
        }

        void applyBuff(int buffId)
        {
            BattleBuffWidget cell;
            if (_buffs.TryGetValue(buffId, out cell) && cell != null)
                cell.applyBuff();
        }

        /// <summary>
        /// Linear search; a null list counts as containing nothing, which makes setItemEffects
        /// remove every effect cell.
        /// </summary>
        bool hasId(List<int> ids, int id)
        {
            if (ids == null)
                return false;

            foreach (int item in ids)
            {
                if (item == id) 
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reconciles effect cells with the given ids in two passes, first removing and then
        /// adding. For example, cells whose getProtoData gives 3 and 5, with ids [5, 7], keep 5,
        /// remove 3 and add a cell initialised with 7.
        /// </summary>
        void setItemEffects(List<int> ids)
        {
            if (_battleUnit != null)
            {
                // remove effects that don't exists in ids
                int ndx = 0;
                // ndx advances only when nothing is removed, because RemoveAt shifts the next cell
                // into the same index.
                while (ndx < _effects.Count)
                {
                    BattleBuffWidget effect = _effects[ndx];
                    if (effect != null && !hasId(ids, effect.getProtoData()))
                    {
                        _effects.RemoveAt(ndx);
                        removeBuffHandler(effect);
                    }
                    else
                    {
                        ++ndx;
                    }
                }

                // add new effects
                if (ids == null)
                    return;

                // An id is skipped when any existing cell already has it; without a slot widget
                // the id is not added and is checked again on the next call.
                foreach (int id in ids)
                {
                    bool found = false;
                    foreach (BattleBuffWidget effect in _effects)
                    {
                        if (effect.getProtoData() == id)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // add effect
                        BattleBuffWidget cell = _buffSlots != null ? _buffSlots.addCell() : null;
                        if (cell != null)
                        {
                            cell.initEffect(id);
                            _effects.Add(cell);
                        }
                    }
                }
            }
        }

        void updateWeapons()
        {
            if (_battleUnit != null && _weaponSlots != null)
            {
                _weaponSlots.updateFilters();
            }
        }

        /// <summary>
        /// Max is set before value, so the value is measured against the new maximum.
        /// </summary>
        void updateBars()
        {
            if (_battleUnit == null)
                return;

            if (_hpBar != null)
            {
                _hpBar.setMax(_battleUnit.hitPointsMax);
                _hpBar.setValue(_battleUnit.hitPoints, false);
            }

            if (_mpBar != null)
            {
                _mpBar.setMax(_battleUnit.manaPointsMax);
                _mpBar.setValue(_battleUnit.manaPoints);
            }
        }

        /// <summary>
        /// Handler for BATTLE_FILL_BARS: fills HP through the bar's fill and tweens MP to the
        /// current mana over 0.5, ending in UNIT_MANA_CHANGED_FINISHED.
        /// </summary>
        bool fillBars(Event evnt)
        {
            if (_battleUnit != null)
            {
                if (_hpBar != null)
                {
                    _hpBar.fill(_battleUnit.hitPoints);
                }

                if (_mpBar != null)
                {
                    _tweenManaBar(_battleUnit.manaPoints, 0.5f);
                }
            }
            return false;
        }

        /// <summary>
        /// Clamps mana into 0..max, so 130 with max 100 shows 100. When the bar already shows that
        /// value, no tween runs but the finished event is still dispatched, so waiting listeners
        /// get it either way while an MP bar exists.
        /// </summary>
        bool onManaChanged(Event evnt)
        {
            int val = _battleUnit.manaPoints;
            if (val > _battleUnit.manaPointsMax)
                val = _battleUnit.manaPointsMax;

            if (val < 0)
                val = 0;

            if (_mpBar != null)
            {
                if (_mpBar.getValue() != val)
                {
                    _tweenManaBar(val, 0.5f);
                }
                else
                {
                    onManaFinished();
                }
            }

            return false;
        }

        /// <summary>
        /// On tween completion the exact value is set and UNIT_MANA_CHANGED_FINISHED is raised;
        /// clear kills tweens that target this bar.
        /// </summary>
        void _tweenManaBar(int mp, float timeout)
        {
            Tween.To(_mpBar, 0, timeout).Target(mp).SetCallbackTriggers(TweenEngine.TweenCallbackTrigger.COMPLETE).
                SetCallback(delegate(int ntype, IBaseTween source){
                    _mpBar.setValue(mp);
                    onManaFinished();
                }).Start(TweenManagerAccessor.Manager());
        }

        /// <summary>
        /// Must pair handler for handler with removeListeners, which clear calls while _battleUnit
        /// is still set.
        /// </summary>
        void addListeners()
        {
            _battleUnit.addEventListener(GameEvent.UNIT_HP_CHANGED,      onHPChanged);
            _battleUnit.addEventListener(GameEvent.UNIT_MANA_CHANGED,    onManaChanged);
            _battleUnit.addEventListener(GameEvent.UNIT_WEAPON_CHANGED,  onWeaponChanged);
            _battleUnit.addEventListener(GameEvent.UNIT_ABILITY_TRY,     onAbility);
            _battleUnit.addEventListener(GameEvent.UNIT_ENTER,           onEnter);
            _battleUnit.addEventListener(GameEvent.UNIT_LEAVE,           onLeave);
            _battleUnit.addEventListener(GameEvent.UNIT_CAST_ABILITY,    onCast);
            _battleUnit.addEventListener(GameEvent.UNIT_BUFF_ADD,        onBuffAdd);
            _battleUnit.addEventListener(GameEvent.UNIT_BUFF_REMOVE,     onBuffRemove);
            _battleUnit.addEventListener(GameEvent.UNIT_BUFF_APPLIED,    onBuffApplied);
            _battleUnit.addEventListener(GameEvent.UNIT_BUFF_EXTEND,     onBuffExtend);
            _battleUnit.addEventListener(GameEvent.UNIT_ITEMS_EFFECT,    onItemsEffect);

            _battleUnit.addEventListener(GameEvent.BATTLE_FILL_BARS,     fillBars);
        }

        void removeListeners()
        {
            _battleUnit.removeEventListener(GameEvent.UNIT_HP_CHANGED, onHPChanged);
            _battleUnit.removeEventListener(GameEvent.UNIT_MANA_CHANGED, onManaChanged);
            _battleUnit.removeEventListener(GameEvent.UNIT_WEAPON_CHANGED, onWeaponChanged);
            _battleUnit.removeEventListener(GameEvent.UNIT_ABILITY_TRY, onAbility);
            _battleUnit.removeEventListener(GameEvent.UNIT_ENTER, onEnter);
            _battleUnit.removeEventListener(GameEvent.UNIT_LEAVE, onLeave);
            _battleUnit.removeEventListener(GameEvent.UNIT_CAST_ABILITY, onCast);
            _battleUnit.removeEventListener(GameEvent.UNIT_BUFF_ADD, onBuffAdd);
            _battleUnit.removeEventListener(GameEvent.UNIT_BUFF_REMOVE, onBuffRemove);
            _battleUnit.removeEventListener(GameEvent.UNIT_BUFF_APPLIED, onBuffApplied);
            _battleUnit.removeEventListener(GameEvent.UNIT_BUFF_EXTEND, onBuffExtend);
            _battleUnit.removeEventListener(GameEvent.UNIT_ITEMS_EFFECT, onItemsEffect);

            _battleUnit.removeEventListener(GameEvent.BATTLE_FILL_BARS, fillBars);
        }

        /// <summary>
        /// Widgets and collections are reset only when a unit was bound, while the MP tween is
        /// killed in every case. _buffs and _effects stay null until initBuffs or onLeave recreates
        /// them.
        /// </summary>
        public void clear()
        {
            if (_battleUnit != null)
            {
                removeListeners();
                
                if (_weaponSlots != null)
                    _weaponSlots.resize(0);
                
                if (_buffSlots != null)
                {
                    _buffSlots.resize(0);
                }
                
                _effects = null;
                _buffs = null;
            }
            _battleUnit = null;

            TweenManagerAccessor.Manager().KillTarget(_mpBar);
        }

        bool onEnter(Event evnt)
        {
            showItems(true);
            return false;
        }

        /// <summary>
        /// Hides the slots and drops all buff and effect cells, recreating empty collections so
        /// later events start from a fresh state.
        /// </summary>
        bool onLeave(Event evnt)
        {
            showItems(false);
            if (_buffSlots != null)
            {
                _buffSlots.resize(0);
            }
            _buffs = new Dictionary<int,BattleBuffWidget>();
            _effects = new List<BattleBuffWidget>();
            return false;
        }

        bool onCast(Event evnt)
        {
            return false;
        }

        bool onWeaponChanged(Event evnt)
        {
            updateWeapons();
            return false;
        }

        void onManaFinished()
        {
            if (_battleUnit != null)
                _battleUnit.dispatchEvent(new BattleUnitEvent(GameEvent.UNIT_MANA_CHANGED_FINISHED));
        }

        /// <summary>
        /// Clamps HP into 0..max, so -15 shows 0, and passes true to setValue, unlike updateBars.
        /// </summary>
        bool onHPChanged(Event evnt)
        {
            int val = _battleUnit.hitPoints;
            if (val > _battleUnit.hitPointsMax)
                val = _battleUnit.hitPointsMax;

            if (val < 0)
                val = 0;

            if (_hpBar != null)
                _hpBar.setValue(val, true);

            return false;
        }

        /// <summary>
        /// Shows the ability only when the event is not a fast view; the event value holds the
        /// ability id looked up in GameData.
        /// </summary>
        bool onAbility(Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            if (!bevnt.fastView && _ability != null)
            {
                int ability = (int)bevnt.value;
                AbilityProto prot = GameData.abilityProto(ability);
                if (prot != null)
                {
                    _ability.showAbility(prot);
                }
            }
            return false;
        }

        bool onBuffAdd(Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            BattleSerializer.BuffSerializer buff = bevnt.value as BattleSerializer.BuffSerializer;
            if (buff != null)
            {
                addBuff(buff);
            }
            return false;
        }

        /// <summary>
        /// A value that is not a List&lt;int&gt; becomes null, which removes every effect cell.
        /// </summary>
        bool onItemsEffect(Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            List<int> ids = bevnt.value as List<int>;
            setItemEffects(ids);
            return false;
        }

        bool onBuffExtend(Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            BattleSerializer.BuffSerializer buff = bevnt.value as BattleSerializer.BuffSerializer;
            if (buff != null)
            {
                extendBuff(buff.buffId);
            }
            return false;
        }

        bool onBuffRemove(Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            BattleSerializer.BuffSerializer buff = bevnt.value as BattleSerializer.BuffSerializer;
            if (buff != null)
            {
                removeBuff(buff.buffId);
            }

            return false;
        }

        bool onBuffApplied(Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            BattleSerializer.BuffSerializer buff = bevnt.value as BattleSerializer.BuffSerializer;
            if (buff != null)
            {
                applyBuff(buff.buffId);
            }
            return false;
        }

        /// <summary>
        /// Returns the weapon slots to home X and sets both bars to 0.
        /// </summary>
        public void onStart()
        {
            if (_weaponSlots != null)
                _weaponSlots.X = slotsWeaponX;
            
            if (_hpBar != null)
                _hpBar.setValue(0, false);
            
            if (_mpBar != null)
                _mpBar.setValue(0);
        }

    }
}
