/*
 * Plays one target's damage as three separate hits. The constructor takes the hp the target will
 * lose from the command's recorded change and splits it into three parts, and each act label then
 * subtracts the next part and plays a hurt animation.
 */
using Logic;



namespace Battle
{
    public class BickeringAction : AOEAction
    {
        /// <summary>
        /// Damage of each of the three hits; when hp drops, their sum equals the total loss, and
        /// they stay zero otherwise.
        /// </summary>
        int[] hits = new int[3];

        public BickeringAction( BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams) 
            : base(command, owner, animType, timeSeconds, actionParams)
        {
            BattleUnit target = command.target;
            BattleSerializer.ChangesSerializer changes = command.cmdData.findChanges(target.Id);
            if (changes != null && changes.hp != target.hitPoints)
            {
                int hitVal = target.hitPoints - changes.hp;

                // Above 3, the loss is split into two equal thirds plus the remainder, e.g. 10
                // gives [3, 3, 4], and then up to ten random moves shift a slice of one hit onto
                // another. Each move subtracts and adds the same amount, so the sum stays 10; a
                // hit below 4 has a quarter of 0 and gives nothing.
                if (hitVal > 3)
                {
                    int cell = hitVal/3;
                    int cnt = hits.Length;

                    hits[0] = hits[1] = cell;
                    hits[2] = hitVal - 2*cell;

                    for (int i = 0; i < 10; i++)
                    {
                        int a = GameUtils.Utils.rand(cnt);
                        int b = GameUtils.Utils.rand(cnt);
                        if (a != b)
                        {
                            int half = hits[a]/4;
                            if (half != 0)
                            {
                                int val = 1 + GameUtils.Utils.rand(half);
                                hits[a] -= val;
                                hits[b] += val;
                            }
                        }
                    }
                }
                else
                if (hitVal > 0)
                {
                    // Losses of 1 to 3 all go into the first hit; the other two hits are 0 and
                    // still play a hurt animation.
                    hits[0] = hitVal;
                }
            }
        }

        protected override void doAOE()
        {
            // Only three parts exist, so a fourth act label does nothing; the recorded change is
            // not applied here, and hp moves only through these hits.
            if (curChangesNum < hits.Length)
            {
                int val = hits[curChangesNum++];
                BattleUnit unit = command.target;
                if (unit != null)
                {
                    unit.ChangeHP(-val, false, 0, 0, false, false);
                    unit.stopCurAction();
                    UnitAction act = createAction(unit, null, unit.CurHurtAnim(), 0, new IDataParams().Add("noMove", true), null);
                    unit.addAction(act);
                }
            }
        }


    }
}
