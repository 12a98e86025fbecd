/*
 * Plays the robot repair. init queues a SHOCK action and then a short idle action on the owner. At
 * the shock's act event, every unit whose change entry is set shows the repair effect, and the
 * shock action waits for each effect to complete. After that, all changes are applied.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The robot repairs itself and the units of the changes: each shows the repair effect and
    /// takes its changes.
    /// </summary>
    public class RobotRepair : AbilityCmd
    {
        public RobotRepair(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            UnitAction act = addAction(GameEnum.eAnims.SHOCK, 0, null, typeof(UnitAction));
            act.addEventListener(GameEvent.ACTION_ACT, doAction);
            addAction(owner.CurIdleAnim(), 0.1);
            return true;
        }

        private bool doAction(Event evt)
        {
            UnitAction act = evt.owner as UnitAction;
            // With no command data or no changes, the loop is skipped and applyAllChanges still
            // runs.
            if (cmdData != null && cmdData.changes != null)
            {
                foreach (ChangesSerializer c in cmdData.changes)
                {
                    BattleUnit unit = battle.getUnit(c.id);
                    // Entries with no change, or whose unit is not found, are skipped; they get no
                    // effect and add nothing to wait for.
                    if (!c.isChanged() || unit == null)
                        continue;

                    IEventDispatcher clip = unit.HeroObject.StartEffect("effect_robot_heal", false, null, IDataParams.Create.Add("calibrate", true));
                    act.waitComplete(clip, GameEvent.COMPLETE);
                }
            }
            applyAllChanges();
            return true;
        }
    }
}
