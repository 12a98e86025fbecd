/*
 * Ability command that first issues a return move for a displaced owner, then plays the
 * reanimation through an ApplyChangesAction that carries the owner's changes. Without animation,
 * the changes are applied at once.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class ReanimationCmd : AbilityCmd
    {
        /// <summary>
        /// Position magnitude above which the return move is queued. For example, a magnitude of 25
        /// skips the move and 40 triggers it.
        /// </summary>
        private const int MIN_OFFS = 30;
        public ReanimationCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            // Looked up before base.init so that both branches use the same change set.
            ChangesSerializer ch = cmdData.findChanges(owner.Id);
            if (base.init(fastView))
            {
                if (owner.CurPos.Magnitude() > MIN_OFFS)
                {
                    GameUtils.UnitUtils.startMoving(this, owner, true, true);
                }
                
                addAction(GameEnum.eAnims.REANIMATION, 0, IDataParams.Create.Add("change", ch), typeof(ApplyChangesAction));
                return true;
            }
            else
            {
                owner.applyChanges(ch, fastView);
                return false;
            }
        }
    }
}
