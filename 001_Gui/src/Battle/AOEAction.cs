/*
 * Attack that damages units one at a time in step with the attacker's animation. onStart
 * subscribes to the owner's label events, and each time the animation reaches one of the
 * ACT_LABELS, doAOE applies the next recorded change from the command, plays that unit's hurt
 * animation in place and makes the attacker wait for it. Subclasses override doAOE or add their
 * own label handlers.
 */
using System;
using Logic;



namespace Battle
{
    public class AOEAction : UnitAction
    {
        public static string[] ACT_LABELS = { "act1", "act2", "act3", "act4" };

        /// <summary>
        /// Index of the next entry to use; it grows by one per act label, and labels after the end
        /// of the list are ignored.
        /// </summary>
        protected int curChangesNum = 0;
        public AOEAction( BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
            : base(command, owner, animType, timeSeconds, actionParams)
        {

        }

        public override bool onStart()
        {
            if (base.onStart())
            {
                owner.HeroObject.addEventListener(GameEvent.HERO_ON_LABEL,_doAOE);
                return true;
            }
            return false;
        }

        bool _doAOE( Event evt )
        {
            var p = evt as Animations.HeroOnLabelEvent;
            if (p != null)
            {
                for (int i = ACT_LABELS.Length, j = 0; j < i; j++ )
                    if (ACT_LABELS[j] == p.EventName)
                    {
                        doAOE();
                        break;
                    }
            }
            return false;
        }

        virtual protected void doAOE()
        {
            if (curChangesNum < command.cmdData.changes.Count)
            {
                // The counter advances even when the entry is null, so a null entry uses up one
                // act label. Example: changes [u1, null, u2] with labels act1 to act3 hurt u1,
                // skip, then hurt u2.
                BattleSerializer.ChangesSerializer changes = command.cmdData.changes[curChangesNum++];
                if (changes != null)
                {
                    BattleUnit unit = command.battle.getUnit(changes.id);
                    if (unit != null)
                    {
                        unit.applyChanges(changes);
                        unit.stopCurAction();
                        UnitAction act = createAction(unit, null, unit.CurHurtAnim(), 0, new IDataParams().Add("noMove", true), null);
                        unit.addAction(act);

                        // The owner is not made to wait on itself when it is among the hit units.
                        if (owner != unit)
                        {
                            owner.waitUnit(unit);
                        }
                    }
                }
            }
        }
    }
}
