/*
 * Nets the target: its recorded change is applied at once and it plays a hurt animation, then a
 * net effect is turned on over it. The net effect's dispatcher stuns the target on NETTING_ON_ACT
 * and lifts the stun on NETTING_EFFECT_FINISHED, and this action also waits on the NETTING_ON_ACT
 * event.
 */
using Logic;



namespace Battle
{
    public class HuntsmanAction : UnitAction
    {
        public HuntsmanAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
            : base(command, owner, animType, timeSeconds, actionParams)
        {
            bUseShift = false;
        }

        protected override void _doAction()
        {
            BattleUnit target = command.target;
            if (target != null)
            {
                BattleSerializer.ChangesSerializer changes = command.cmdData.findChanges(target.Id);
                // A missing change still plays the hurt animation and the net, with hp left as it
                // is.
                if (changes != null)
                {
                    target.applyChanges(changes);
                }
                UnitAction act = createAction(target, null, target.CurHurtAnim(), 0, IDataParams.Create.Add("noMove", true));
                target.addAction(act);

                target.HeroObject.NetEffect = true;
                IEventDispatcher dispatcher = target.HeroObject.NetEffectEventDispatcher;
                // waitComplete ties this action to the net's NETTING_ON_ACT event, the same event
                // that stuns the target in onAct.
                waitComplete(dispatcher, GameEvent.NETTING_ON_ACT);
                dispatcher.addEventListener(GameEvent.NETTING_ON_ACT, onAct);
                dispatcher.addEventListener(GameEvent.NETTING_EFFECT_FINISHED,onEffectFinished);
            }
        }

        bool onAct( Event evt )
        {
            command.target.Stun(true);
            return true;
        }

        bool onEffectFinished( Event evt )
        {
            // This clears the stun on the target stunned in onAct.
            command.target.Stun(false);
            return true;
        }
    }
}
