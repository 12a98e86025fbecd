/*
 * Lightning strike: the target gets a LIGHTNING_HURT action of type ApplyChangesAction carrying
 * this action's parameters, and the owner waits for the target.
 */
using Logic;



namespace Battle
{
    public class LightingAction : UnitAction
    {
        public LightingAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
            : base(command, owner, animType, timeSeconds, actionParams)
        {
        }

        protected override void _doAction()
        {
            BattleUnit target = command.target;
            if (target != null)
            {
                // The base step is not called here; the hit is left to the ApplyChangesAction
                // queued on the target.
                UnitAction act = createAction(target, null, GameEnum.eAnims.LIGHTNING_HURT, 0, actionParams, typeof(ApplyChangesAction));
                target.addAction(act);

                owner.waitUnit(target);
            }
        }
    }
}
