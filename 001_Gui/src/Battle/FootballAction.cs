/*
 * A HitAction whose only difference is that bUseShift is cleared when it is built.
 */
using Logic;



namespace Battle
{
    public class FootballAction : HitAction
    {
        public FootballAction( BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams) 
            : base(command, owner, animType, timeSeconds, actionParams)
        {
            bUseShift = false;
        }
    }
}
