using Battle;
using GameUtils;
using Geom2d;
using Logic;
using BattleSerializer;
#if AK_ANIMATION
#endif
using System;

public class RoboGirlDisarm : PetAbilityCmd
{
    public RoboGirlDisarm(Battle.BattleController battle, Battle.BattleUnit owner, Battle.BattleUnit target, CommandSerializer cmdData)
        : base(battle, owner, target, cmdData)
    {
		castAnimTime = 0.5f;
    }

    protected override void addAbilityActions(Battle.BattleCommand curAction)
    {
        GameEnum.eAnims anim = GameEnum.eAnim_findAnim("attack3");
        float offs = UnitUtils.getShiftOffset(owner, anim);
        Vector hit = UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
        UnitUtils.startMoving(this, owner, true, false, hit);
        UnitAction action = addAction(anim, 0, IDataParams.Create.Add("data", cmdData).Add("noMove", true), typeof(UnitAction));
        action.useShift = false;
        action.addEventListener(GameEvent.ACTION_START, onStart);
        action.addEventListener(GameEvent.ACTION_SHOOT, onCast);
		
        UnitUtils.startMoving(this, owner, true, true);
    }

    private bool onStart(Event evt)
    {
        if(battle.battleArena != null)
        {
            battle.battleArena.shake("airstrike");
        }
        return true;
    }
}
