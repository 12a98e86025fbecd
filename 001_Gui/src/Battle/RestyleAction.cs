/*
 * Restyles the target: applies its recorded change with the false flag, turns on Restyle, queues a
 * hurt animation and ties this action's completion to that hurt action through waitComplete.
 */
using Logic;



namespace Battle
{
    public class RestyleAction : UnitAction
    {
        public RestyleAction( BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams) 
            : base(command, owner, animType, timeSeconds, actionParams)
        {
            bUseShift = false;
        }

        protected override void _doAction()
        {
            BattleSerializer.ChangesSerializer cs = command.cmdData.findChanges(command.target.Id);
            // A missing change skips only the data step; the restyle and hurt animation still
            // play.
            if (cs != null)
            {
                command.target.applyChanges(cs, false);
            }
            command.target.Restyle(true);
            UnitAction act = createAction(command.target, null, command.target.CurHurtAnim());
            command.target.addAction(act);
            waitComplete(act);
        }
    }
}
