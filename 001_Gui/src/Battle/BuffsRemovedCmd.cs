/*
 * Removes or decrements buffs and plays their ending animations. init first applies every listed
 * unit change. Then, in normal view and when base.init returns true, it decrements buffs and drops
 * removed buffs from the battle; each removed buff either gets an ending animation queued or is
 * taken off the owner at once. On every other path init falls through to apply, which takes each
 * listed buff off the owner and applies its change, guarded by the applied flag.
 */
using System;
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class BuffsRemovedCmd : BattleCommand
    {
        public BuffsRemovedCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            BuffsRemovedCmdSerializer cd = this.cmdData as BuffsRemovedCmdSerializer;
            // These unit changes are applied before base.init and in both view modes.
            if (cd != null && cd.changes != null && cd.changes.Count > 0)
            {
                foreach (ChangesSerializer ch in cd.changes)
                {
                    BattleUnit u = battle.getUnit(ch.id);
                    if (u != null)
                        u.applyChanges(ch, fastView);
                }
            }

            // Decrements and animated removals happen only when base.init returns true, the view
            // is normal, and both payload and owner exist; otherwise control goes straight to
            // apply.
            if (base.init(fastView))
            {
                if (!fastView && cd != null && owner != null)
                {
                    if (cd.decBuffs != null)
                    {
                        foreach (Int16 decBuffId in cd.decBuffs)
                            battle.decBuff(decBuffId);
                    }

                    if (cd.removedBuffs != null)
                    {
                        foreach (BuffChangeSerializer b in cd.removedBuffs)
                        {
                            battle.removeBuff(b.buffId);

                            BattleSerializer.BuffSerializer buff = owner.canRemoveBuff(b.buffId);
                            // A dead owner, or a buff that canRemoveBuff does not return, has the
                            // buff removed and its change applied immediately instead of animated.
                            if (buff != null && !owner.IsDead)
                                addRemoveActions(buff, b.change);
                            else
                            {
                                owner.removeBuff(b.buffId, this);
                                owner.applyChanges(b.change, fastView);
                            }
                        }

                        // Returns true once removedBuffs is processed, even if every buff took the
                        // immediate branch; apply is not called on this path.
                        return true;
                    }
                }
            }

            // Reached in fast view, when base.init returns false, or when there is no removedBuffs
            // list; decBuffs are handled only on the path above.
            apply();
         
            return false;
        }

        public override void apply()
        {
            // Runs only while applied is false; the removals and the base.apply call both sit
            // inside this check.
            if (!applied)
            {
                BuffsRemovedCmdSerializer cd = this.cmdData as BuffsRemovedCmdSerializer;
                if (cd != null && cd.removedBuffs != null && cd.removedBuffs.Count > 0 && owner != null)
                {
                    foreach (BuffChangeSerializer b in cd.removedBuffs)
                    {
                        owner.removeBuff(b.buffId, this);
                        owner.applyChanges(b.change, fastView);
                    }
                }

                base.apply();
            }
        }

        /// <summary>
        /// Queues the ending animation for one buff, with the buff and its change in the action
        /// parameters. Unknown prototypes queue nothing and return false. Names without their own
        /// case, hypnowave, and huntsman without a net all end in a RemoveBuffAction on the idle
        /// animation, with end 0.5 (0.1 for hypnowave).
        /// </summary>
        private bool addRemoveActions(BattleSerializer.BuffSerializer buff, BattleSerializer.ChangesSerializer change)
        {
            AbilityProto proto = (buff != null) ? GameData.abilityProto(buff.abilityId) : null;
            double end = 0.5;
            if (proto != null)
            {
                IDataParams pars = IDataParams.Create.Add("buff", buff).Add("change", change);
                switch (proto.shortName)
                {
                    case ("restyle"):
                        addAction(GameEnum.eAnims.RESTYLE_END, 0, pars, typeof(RemoveBuffAction));
                        return true;
                    case ("huntsman"):
                        // Without a net, the huntsman case breaks out to the generic removal
                        // action.
                        if (owner.HasNet)
                        {
                            addAction(owner.CurIdleAnim(), 0.5, pars, typeof(HuntsmanRemove));
                            return true;
                        }
                        break;
                    case ("hypnowave"):
                        end = 0.1;
                        break;
                    case ("cocoon"):
                        addAction(GameEnum.eAnims.COCOON_END, 0, pars, typeof(RemoveBuffAction));
                        return true;
                    case ("grave"):
                        addAction(GameEnum.eAnims.GRAVE_END, 0, pars, typeof(RemoveBuffAction));
                        return true;
                    case ("infestation"):
                        // The crit flag goes only into the second action's parameters. The first
                        // hurt action has no parameters and just calls onInfectionStart on its
                        // EFFECT_END.
                        pars.Add("crit", true);
                        UnitAction hurt = addAction(owner.CurHurtAnim(), 0, null, typeof(UnitAction));
                        hurt.addEventListener(GameEvent.EFFECT_END, onInfectionStart);
                        hurt = addAction(owner.CurHurtAnim(GameEnum.eAnim_findAnim("hurt_infection")), 0, pars, typeof(RemoveBuffAction));
                        hurt.addEventListener(GameEvent.EFFECT_END, onInfection);
                        return true;
                    case ("beton"):
                        addAction(GameEnum.eAnims.BETON_END, 0, pars, typeof(RemoveBuffAction));
                        return true;
                    case ("freezing"):
                        addAction(owner.CurIdleAnim(), 0.1, pars, typeof(RemoveBuffAction));
                        Geom2d.Vector shift = new Geom2d.Vector();
                        // The removal action is already queued at this point. For example, an
                        // alive owner at (200, 0) is 200 from the zero vector, which passes the
                        // 150 test, so a move is started with that vector passed in.
                        if (owner.IsAlive && Geom2d.Vector.Distance(owner.CurPos, shift) >= 150)
                        {
                            UnitUtils.startMoving(this, owner, true, true, shift);
                            owner.waitUnit(target);
                        }
                        return true;
                }

                addAction(owner.CurIdleAnim(), end, pars, typeof(RemoveBuffAction));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts the bleeding effect on the owner's hero object and, when the infestation
        /// prototype exists, pops up its buff name; returns true.
        /// </summary>
        private bool onInfectionStart(Logic.Event evt)
        {
            owner.HeroObject.StartEffect("effect_bleeding", false, null, IDataParams.Create.Add("calibrate", true).Add("cm", false).Add("cw", false));
            AbilityProto proto = GameData.abilityProtoByShortName("infestation");
            if (proto != null)
                createPopupEffect(owner, proto.buffName);

            return true;
        }

        private bool onInfection(Logic.Event evt)
        {
            return true;
        }
    }
}
