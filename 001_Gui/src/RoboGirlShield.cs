using Battle;
using GameUtils;
using Geom2d;
using Logic;
using BattleSerializer;
#if AK_ANIMATION
#endif

public class RoboGirlShield : PetAbilityCmd
{
    public RoboGirlShield(Battle.BattleController battle, Battle.BattleUnit owner, Battle.BattleUnit target, CommandSerializer cmdData)
        : base(battle, owner, target, cmdData)
    {
		castAnimTime = 0.5f;
    }

    protected override void addAbilityActions(Battle.BattleCommand curAction)
    {
        if (owner.CurPos.Magnitude() > 50f)
        {
            UnitUtils.startMoving(this, owner, true, true, Vector.Zero);			
        }

        var action = addAction(GameEnum.eAnim_findAnim("shield"));
        action.addEventListener(GameEvent.ACTION_SHOOT, onAct);
    }

    private bool onAct(Event evt)
    {
        var target_action = evt.owner as Battle.UnitAction;
        this.target.setShield(true);
        var effDispatcher = owner.HeroObject.ForceFieldEffectEventDispatcher;
        if (effDispatcher != null)
        {
            target_action.waitComplete(effDispatcher, GameEvent.EFFECT_STOP);
        }

        return true;
    }
}
