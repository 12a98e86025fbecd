/*
 * Keeps running battle totals for one team and writes them to up to four labels: damage dealt to
 * enemy units, healing on team units, the best single hit on an enemy, and abilities tried by team
 * units. setTeams subscribes to HP events on both lists and to ability events on team units only.
 * Each event adjusts a total; update then refreshes the labels and raises changed. Shown totals
 * subtract a StatD offset, and each add method leaves that offset at zero when it returns. clear
 * unsubscribes all units and zeros everything.
 */
using System;
using System.Collections.Generic;
using Gui;

namespace Battle
{
    public class TeamStatistic
    {
        TextWidget lblDamage;
        TextWidget lblHeal;
        TextWidget lblBestHit;
        TextWidget lblAbilities;

        /// <summary>
        /// Raw totals; labels and the public properties subtract the matching _dval field, except
        /// for abilities.
        /// </summary>
        int dam, heal, bestHit, abilities;

        StatD _dval;

        List<BattleUnit> _team;
        List<BattleUnit> _enemies;

        /// <summary>
        /// Raised from update after every refresh, even when no label is set.
        /// </summary>
        public event System.Action changed;

        public TeamStatistic()
        {
            _dval    = new StatD();
            _team    = new List<BattleUnit>();
            _enemies = new List<BattleUnit>();
        }

        /// <summary>
        /// Calls update at once, so the new labels show the current totals.
        /// </summary>
        public void setLabels(TextWidget dam, TextWidget heal, TextWidget bestHit, TextWidget abililies)
        {
            lblDamage    = dam;
            lblHeal      = heal;
            lblBestHit   = bestHit;
            lblAbilities = abililies;
            
            update();
        }

        /// <summary>
        /// Existing subscriptions are removed first, so units from a previous call stop reporting;
        /// the totals themselves are not reset.
        /// </summary>
        public void setTeams(List<BattleUnit> team, List<BattleUnit> enemy)
        {
            clearUnits();
            foreach(var unit in team)
                addTeamUnit(unit);

            foreach (var unit in enemy)
                addEnemyUnit(unit);
        }

        public void addEnemyUnit(BattleUnit unit)
        {
            // Null units are skipped; enemies get only the HP listener.
            if (_enemies != null && unit != null)
            {
                addEnemyListeners(unit);
                _enemies.Add(unit);
            }
        }

        public void addTeamUnit(BattleUnit unit)
        {
            if (_team != null && unit != null)
            {
                addTeamListeners(unit);
                _team.Add(unit);
            }
        }

        public void clear()
        {
            clearUnits();

            dam = 0;
            heal = 0;
            bestHit = 0;
            abilities = 0;

            _dval.clear();
            update();
        }

        void clearUnits()
        {
            if (_team != null)
            {
                foreach(var unit in _team)
                    removeTeamListeners(unit);
                _team.Clear();
            }

            if (_enemies != null)
            {
                foreach (var enemy in _enemies)
                    removeEnemyListeners(enemy);
                _enemies.Clear();
            }
        }

        void addTeamListeners(BattleUnit unit)
        {
            unit.addEventListener(Logic.GameEvent.UNIT_HP_CHANGED, onHp);

            unit.addEventListener(Logic.GameEvent.UNIT_ABILITY_TRY, onAbility);
        }

        void removeTeamListeners(BattleUnit unit)
        {
            unit.removeEventListener(Logic.GameEvent.UNIT_HP_CHANGED, onHp);

            unit.removeEventListener(Logic.GameEvent.UNIT_ABILITY_TRY, onAbility);
        }

        void addEnemyListeners(BattleUnit unit)
        {
            unit.addEventListener(Logic.GameEvent.UNIT_HP_CHANGED, onHpEnemy);
        }

        void removeEnemyListeners(BattleUnit unit)
        {
            unit.removeEventListener(Logic.GameEvent.UNIT_HP_CHANGED, onHpEnemy);
        }

        /// <summary>
        /// Reads the signed HP delta stored under dhp. Only negative deltas count, so dhp -35 adds
        /// 35 damage and makes 35 the best hit if it exceeds the current one. Healing on enemies is
        /// ignored.
        /// </summary>
        bool onHpEnemy(Logic.Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            int hp = (int)((bevnt.value as Logic.IDataParams).Get("dhp"));
            if (hp < 0)
            {
                hp = -hp;
                addDamage(hp);
                if (hp > bestHit)
                {
                    setBeatHit(hp);
                }
            }

            update();

            return false;
        }

        /// <summary>
        /// Only positive deltas on team units count as heal; damage taken by the team is not
        /// recorded.
        /// </summary>
        bool onHp(Logic.Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            int hp = (int)((bevnt.value as Logic.IDataParams).Get("dhp"));
            if (hp > 0)
            {
                addHeal(hp);
            }

            update();

            return false;
        }

        /// <summary>
        /// Counts every ability try from a team unit except pet and weapon ability commands; an
        /// event without a cmd is counted.
        /// </summary>
        bool onAbility(Logic.Event evnt)
        {
            BattleUnitEvent bevnt = evnt as BattleUnitEvent;
            if (bevnt != null && bevnt.cmd != null)
            {
                if (bevnt.cmd is PetAbilityCmd
                    || bevnt.cmd is WeaponAbilityCmd)
                {
                    // not counted abilities
                    return false;
                }
            }

            incAbility();
            update();

            return false;
        }

        /// <summary>
        /// Damage rises by exactly delta, because the temporary add to _dval.dam is reset to 0
        /// before returning.
        /// </summary>
        void addDamage(int delta)
        {
            _dval.dam += delta;

            dam += delta;

            _dval.dam = 0;
        }

        void addHeal(int delta)
        {
            _dval.heal += delta;

            heal += delta;

            _dval.heal = 0;
        }

        /// <summary>
        /// Called only with a value above the current best, so bestHit only grows until clear sets
        /// it to 0.
        /// </summary>
        void setBeatHit(int value)
        {
            _dval.bestHit += value - bestHit;

            bestHit = value;

            _dval.bestHit = 0;
        }

        void incAbility()
        {
            abilities++;
        }

        /// <summary>
        /// Each label shows its total minus the offset, and a null label is skipped.
        /// </summary>
        void update()
        {
            if (lblDamage != null)
                lblDamage.Text = (dam - _dval.dam).ToString();

            if (lblHeal != null)
                lblHeal.Text = (heal - _dval.heal).ToString();

            if (lblBestHit != null)
                lblBestHit.Text = (bestHit - _dval.bestHit).ToString();
            
            if (lblAbilities != null)
                lblAbilities.Text = abilities.ToString();

            if (changed != null)
                changed.Invoke();
        }

        public int Damage
        {
            get { return dam - _dval.dam; }
        }

        public int Heal
        {
            get { return heal - _dval.heal; }
        }

        public int BestHit
        {
            get { return bestHit - _dval.bestHit; }
        }

        public int Abilities
        {
            get { return abilities; }
        }

        /// <summary>
        /// Per-stat offsets subtracted from the totals wherever they are shown or read.
        /// </summary>
        class StatD
        {
            public int dam, heal, bestHit;

            public StatD()
            {
            }

            public void clear()
            {
                dam = 0;
                heal = 0;
                bestHit = 0;
            }
        }
    }
}
