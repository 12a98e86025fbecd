/*
 * Takes a unit and its pets off the arena. The owner first dispatches ARENA_LEAVING. In fast view
 * it is detached at once; otherwise it walks to x -300 for team 0 or 300 otherwise, and dead units
 * fade out by a colour effect instead. onFinish detaches the owner and every listed pet that still
 * exists, clearing the pets' actions and waits. It runs on the owner's MOVED event or at the end
 * of the owner's fade.
 */
using Logic;
using GameUtils;
using Geom2d;

namespace Battle
{
  public class LeaveArenaCmd : BattleCommand
  {
    public LeaveArenaCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
        : base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      if (owner != null)
      {
        owner.dispatchEvent(new BattleUnitEvent(BattleUnitEvent.ARENA_LEAVING, null, fastView));

				if (fastView)
        {
          onFinish();
          return false;
        }

        var myCmdData = cmdData as BattleSerializer.ArenaCmdSerializer;

        // move main hero
        Vector location = new Vector((owner.teamId == 0 ? -300 : 300), 0);
        // A living owner's walk ends in MOVED, which reaches onFinish through the listener added
        // next.
        if (owner.IsAlive)
        {   
          UnitUtils.startMoving(this, owner, true, true, location);
          owner.addEventListener(BattleUnitEvent.MOVED, onFinish);
        }
        else
        {
          owner.HeroObject.ApplyColorEffect(
            new Animations.ColorTransform(new UnityEngine.Color(1, 1, 1, 0), new UnityEngine.Color(0, 0, 0, 0)),
          2,
          1,
          doOnFinish
          );
        }

        // pets
        if (myCmdData.pets != null)
        {
          foreach (var id in myCmdData.pets)
          {
            BattleUnit pet = battle.getUnit(id);
            if (pet != null)
            {
              if (pet.IsAlive)
              {
                // pet movement
                UnitUtils.startMoving(null, pet, true, true, location);
                owner.waitUnit(pet);
              }
              else
              {
                // Dead pets fade with no callback; they are detached only when the owner's
                // onFinish runs.
                pet.HeroObject.ApplyColorEffect(
                  new Animations.ColorTransform(new UnityEngine.Color(1, 1, 1, 0), new UnityEngine.Color(0, 0, 0, 0)),
                2,
                0);
              }
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Lets onFinish, which takes an event, serve as the fade's parameterless callback.
    /// </summary>
    void doOnFinish()
    {
      onFinish();
    }

    bool onFinish(Event evt = null)
    {

      var myCmdData = cmdData as BattleSerializer.ArenaCmdSerializer;

      // Without an arena there is nothing to detach from.
      if (battle.battleArena == null)
      {
        return true;
      }

      // remove main hero
      battle.battleArena.dettachUnit(owner);
      // remove pets
      if (myCmdData != null)
      {
        if (myCmdData.pets != null)
        {
          foreach (var id in myCmdData.pets)
          {
            BattleUnit pet = battle.getUnit(id);
            if (pet == null)
            {
              continue;
            }
            battle.battleArena.dettachUnit(pet);
            pet.clearActions();
            pet.clearWaitUnits();
          }
        }
      }
      return true;
    }

  }
}
