/*
 * Plays a unit's ability command from its serialized data. init looks up the ability prototype; in
 * fast view it spends mana and applies every recorded unit change at once, while in normal view it
 * queues a cast action and lets subclasses queue the ability's own actions. The owner's
 * ABILITY_CAST event completes the cast action, and its MANA_SPEND event triggers the mana
 * deduction. Recorded changes reach units through applyAllChanges, or through
 * animateApplyAllChanges, which first queues an idle or hurt reaction on each changed unit other
 * than the owner.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;


namespace Battle
{
    public class AbilityCmd : BattleCommand
    {
        /// <summary>
        /// Looked up from the serialized ability id in init; it stays null until then, and
        /// changeMana does nothing while it is null.
        /// </summary>
        protected Logic.AbilityProto proto;

        public AbilityCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            BattleSerializer.AbilitySerializer abData = this.cmdData as BattleSerializer.AbilitySerializer;
            // A missing owner, data that is not an AbilitySerializer, or an ability id of 0 makes
            // init return false with nothing queued.
            if (owner != null && abData != null && abData.abilityId != 0)
            {
                proto = GameData.abilityProto(abData.abilityId);
                // In fast view all effects land immediately and false is returned, so no actions
                // are queued.
                if (fastView)
                {
                    changeMana();
                    applyAllChanges();
                    return false;
                }
                
                // The cast action can be null when neither use mode applies; then no cast
                // listeners are attached, but subclass actions are still added.
                UnitAction cast = createCastAction(proto);
                if (cast != null)
                    addCastListeners(cast);
       
                addAbilityActions(this);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes the cast action wait for the owner's ABILITY_CAST event, and deducts mana when the
        /// owner dispatches MANA_SPEND.
        /// </summary>
        protected virtual void addCastListeners(UnitAction act)
        {
            act.waitComplete(owner, GameEvent.ABILITY_CAST);
            owner.addEventListener(GameEvent.MANA_SPEND, startManaSpend);
        }
        
        protected virtual UnitAction createCastAction(Logic.AbilityProto ability)
        {
            UnitAction act = null;
            // A fighter-use ability plays CAST only when the owner's clip has that animation.
            // Otherwise a native-use ability falls back to IDLE with 1 as its time, and an ability
            // that is neither gets no cast action.
            if (ability.isFighterUse() && owner.clip.IsAnimExist(GameEnum.eAnims.CAST))
                act = addAction(GameEnum.eAnims.CAST, 0, null, typeof(CastAction));
            else if (ability.isNativeUse())
                act = addAction(GameEnum.eAnims.IDLE, 1, null, typeof(CastAction));
            return act;
        }

        /// <summary>
        /// Empty hook that subclasses override to queue the ability's own actions after the cast.
        /// </summary>
        protected virtual void addAbilityActions(BattleCommand curAction)
        {
        }

        public void changeMana()
        {
            BattleSerializer.AbilitySerializer abData = this.cmdData as BattleSerializer.AbilitySerializer;
            if (abData != null && proto != null)
            {
                owner.dispatchEvent(new BattleUnitEvent(GameEvent.SPELL, this, abData.abilityId, fastView));
                
                // Mana is deducted here only in fast view; in normal view startManaSpend deducts
                // it when MANA_SPEND arrives.
                if (abData.mana > 0 && fastView)
                    owner.ChangeMana(-abData.mana, fastView);
            }
        }

        private bool startManaSpend(Logic.Event evt)
        {
            BattleSerializer.AbilitySerializer abData = this.cmdData as BattleSerializer.AbilitySerializer;
            if (abData != null)
                owner.ChangeMana(-abData.mana, fastView);

            return true;
        }

        public void applyAllChanges()
        {
            if (cmdData != null && cmdData.changes != null)
            {
                foreach (ChangesSerializer ch in cmdData.changes)
                {
                    BattleUnit u = battle.getUnit(ch.id);
                    // Changes for unit ids the battle cannot find are skipped.
                    if (u == null)
                        continue;

                    u.applyChanges(ch, fastView);
                }
            }
        }

        protected void animateApplyAllChanges(UnitAction waiter, GameEnum.eAnims hurtAnimId, double hurtAnimTime, double idleTime)
        {
            if (cmdData != null && cmdData.changes != null)
            {
                UnitAction act = null;
                foreach (ChangesSerializer ch in cmdData.changes)
                {
                    BattleUnit u = battle.getUnit(ch.id);
                    // Unchanged entries, unknown units and the owner get no reaction animation
                    // here, but the applyAllChanges call at the end still applies every known
                    // unit's change, the owner's included.
                    if (!ch.isChanged() || u == null || u == owner)
                        continue;

                    if (isChangeGood(ch, u))
                        act = UnitAction.createAction(u, null, (u.CurIdleAnim()), idleTime);
                    else
                    {
                        // Disarmed units play DISARMED_HURT instead of the given hurt animation.
                        act = UnitAction.createAction(u, null, (u.CurHurtAnim(ch.disarmed ? GameEnum.eAnims.DISARMED_HURT : hurtAnimId)), hurtAnimTime);
                    }

                    if (act != null)
                    {
                        u.addAction(act);
                        // When a waiter is given, it waits on every reaction queued here.
                        if (waiter != null)
                            waiter.waitComplete(act);
                    }
                }
            }

            applyAllChanges();
        }

        /// <summary>
        /// A change counts as good if any recorded stat rises; negative fields are ignored. For
        /// example, hp 50 against 40 current hit points gives true even if mana falls.
        /// </summary>
        protected bool isChangeGood(ChangesSerializer ch, BattleUnit target)
        {
            bool res = false;
            if (ch.hp >= 0 && ch.hp > target.hitPoints)
                res = true;

            if (ch.hpMax >= 0 && ch.hpMax > target.hitPointsMax)
                res = true;

            if (ch.mana >= 0 && ch.mana > target.manaPoints)
                res = true;

            if (ch.manaMax >= 0 && ch.manaMax > target.manaPointsMax)
                res = true;

            return res;
        }
    }
}
