/*
 * Brings a hero and its pets onto the arena. In fast view, init attaches the owner and makes it
 * the current hero at once. In normal view, it queues an EnterAction, loads the owner and every
 * living listed pet, and returns true. moveAllToArena performs the visible entry: it attaches the
 * units, places them at a side-dependent start point and starts them moving, with the owner
 * waiting on each pet.
 */
using UnityEngine;

using Logic;
using GameUtils;
using BattleSerializer;

namespace Battle
{
    public class EnterArenaCmd : BattleCommand
    {
        public EnterArenaCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            if (fastView)
            {
                _enter();
                return false;
            }

            BattleSerializer.ArenaCmdSerializer cmd = this.cmdData as BattleSerializer.ArenaCmdSerializer;

            if (owner != null)
            {
                // Loading happens right after the EnterAction is queued, before any movement; pets
                // that are dead or unknown are not loaded.
                addAction(GameEnum.eAnims.IDLE, 0.1, IDataParams.Create.Add("unit", owner), typeof(EnterAction));
                owner.load();
                if (cmd.pets != null)
                {
                    BattleUnit target = null;
                    foreach (int targetId in cmd.pets)
                    {
                        target = battle.getUnit(targetId);
                        if (target != null && target.IsAlive)
                            target.load();
                    }
                }

                return true;
            }
            return false;
        }

        public void moveAllToArena()
        {
            // Team 0 starts at x -300 and any other team at x 300, with y 0; the owner and all its
            // living pets share that start point.
            Geom2d.Vector sp = new Geom2d.Vector(owner.teamId == 0 ? -300 : 300, 0);
            BattleSerializer.ArenaCmdSerializer cmd = this.cmdData as BattleSerializer.ArenaCmdSerializer;

            _enter();
            owner.SetCurPos(sp.x, sp.y);
            owner.clip.updateUnitData();
            UnitUtils.startMoving(this, owner, true, true);

            BattleUnit target = null;
            if (cmd.pets != null)
            {
                foreach (int targetId in cmd.pets)
                {
                    target = battle.getUnit(targetId);
                    if (target != null && target.IsAlive)
                    {
                        // Each pet's clip data is refreshed and the pet is attached before it is
                        // positioned. startMoving receives this command only for the owner, not
                        // for pets.
                        target.clip.updateUnitData();
                        battle.battleArena.attachUnit(target);
                        target.updateNet();
                        target.SetCurPos(sp.x, sp.y);
                        UnitUtils.startMoving(null, target, true, true);
                        owner.waitUnit(target);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the owner, makes it the battle's current hero, and fires NEW_HERO with the
        /// command's current fastView.
        /// </summary>
        private void _enter()
        {
            battle.battleArena.attachUnit(owner);
            battle.setCurrentHero(owner);
            owner.dispatchEvent(new BattleUnitEvent(GameEvent.NEW_HERO, null, fastView));
        }
    }
}
