/*
 * Hurt action for a poisoned unit: after the base step it sets its own unit to poisoned;
 * PetPoisonAction queues it on the target.
 */
using Logic;



namespace Battle
{
    public class PetPoisonHurtAction : UnitAction
    {
        public PetPoisonHurtAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
            : base(command, owner, animType, timeSeconds, actionParams)
        {
        }

        protected override void _doAction()
        {
            base._doAction();
            owner.Poison(true);
        }
    }
}
