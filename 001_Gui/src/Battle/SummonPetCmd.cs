/*
 * Adds a summoned pet to the owner's team and brings it onto the field. The pet is created through
 * battleUnitProvider and then looked up by its id. In fast view the owner takes it directly.
 * Otherwise a short idle, the pet's load and a SUMMON step carrying protoId and pet are queued,
 * and startAction shows the pet arriving. init returns true only on that animated path.
 */
using Logic;
using GameUtils;
using Geom2d;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class SummonPetCmd : BattleCommand
  {
    public SummonPetCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
      : base(battle, type, owner, target, cmdData)
    {
    }

    private ItemProto prototype;

    public override bool init(bool fastView)
    {
      base.init(fastView);

      if (owner != null && cmdData != null)
      {
        var summonCmdData = cmdData as BattleSerializer.SummonSerializer;

        // summon new unit
        battle.battleUnitProvider.AddPet(summonCmdData.pet, owner.teamId);
        BattleUnit pet = battle.getUnit(summonCmdData.pet.Id);

        if (pet != null)
        {
          // Kept for startAction, which does nothing while it is null.
          prototype = GameData.getItemProto(summonCmdData.pet.ProtoId);

          if (fastView)
          {
            owner.takePet(summonCmdData.pet.ProtoId, pet, fastView);
          }
          else
          {
            addAction(eAnims.IDLE, 0.01f);
            pet.load();
            // activate caster's pet
            addAction(eAnims.SUMMON, 0, IDataParams.Create.Add("protoId", summonCmdData.pet.ProtoId).Add("pet", pet));

            startAction();
            return true;
          }
        }
      }

      {
        // Reached in fast view, and when the owner, data or pet is missing.
        return false;
      }
    }

    private void startAction()
    {
      if (owner != null && cmdData != null)
      {
        var summonCmdData = cmdData as BattleSerializer.SummonSerializer;

        BattleUnit pet = battle.getUnit(summonCmdData.pet.Id);
        if (pet != null && prototype != null)
        {

          if (battle.battleArena != null)
          {
            battle.battleArena.attachUnit(pet);
          }

          // pet summon animation
          eAnims anim = GameEnum.eAnim_findAnim("summon");
          // The pet plays its own "summon" animation when its clip has one. Otherwise it is placed
          // at x -300 for team 0 or 300 otherwise and walks to the zero point.
          if (pet.clip.IsAnimExist(anim))
          {
            UnitAction act = UnitAction.createAction(pet, null, anim);
            if (act != null)
            {
              pet.startAction(act, true);
            }
          }
          else
          {
            pet.SetCurPos((pet.teamId == 0 ? -300 : 300), 0);
            UnitUtils.startMoving(null, pet, true, true, new Vector());
          }

          // pet move to battle field
          owner.waitUnit(pet);
        }
      }
    }
  }
}
