/*
 * Poison attack by a pet. After the base step, the target is sent toward a point from
 * UnitUtils.battleHitPoint and given an eating or hurt animation, and the recorded hp change is
 * applied only when that animation raises POISON_ON_START_EAT. The owner waits for the target.
 */
using System;
using Logic;

using Geom2d;
using GameUtils;


namespace Battle
{
    public class PetPoisonAction : UnitAction
    {
        public PetPoisonAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
            : base(command, owner, animType, timeSeconds, actionParams)
        {
            bUseShift = false;
        }

        protected override void _doAction()
        {
            base._doAction();

            BattleUnit target = command.target;

            float shift = UnitUtils.getShiftOffset(owner);
            // The shift offset can be negative; its absolute value is truncated to int, e.g. -37.6
            // gives 37.
            Vector v = UnitUtils.battleHitPoint(target, owner, (int)Math.Abs(shift));

            // Pets with this resource id play the "poison" animation found by name; every other
            // target uses PetPoisonHurtAction with its hurt animation.
            bool lightMoth = target.isPet() && ((BattleSerializer.PetSerializer) (object) target.getSerializer()).ResId == "p10";

            UnitUtils.startMoving(null, target, true, true, v);

            UnitAction act = null;
            // Мотылек
            if (lightMoth)
            {
                act = createAction(target, null, GameEnum.eAnim_findAnim("poison"));
            }else
                act = createAction(target, null, target.CurHurtAnim(), 0, null, typeof(PetPoisonHurtAction));

            // The change is applied from this event, so the hp update waits for the animation to
            // reach it rather than happening in this method.
            act.addEventListener(GameEvent.POISON_ON_START_EAT,onStartEat);
            target.addAction(act);

            UnitUtils.startMoving(null, target);
            owner.waitUnit(target);
        }

        bool onStartEat( Event evt )
        {
            var unit = evt.owner as UnitAction;

            // Events not raised by a UnitAction apply nothing but still return true.
            if (unit != null)
            {
                BattleUnit target = command.target;
                BattleSerializer.ChangesSerializer changes = command.cmdData.findChanges(target.Id);
                if (changes != null)
                {
                    target.applyChanges(changes);
                }
            }

            return true;
        }
    }
}
