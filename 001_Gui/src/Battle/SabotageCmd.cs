/*
 * Shows the owner sabotaging the target's weapon. The owner takes the target's current weapon,
 * walks to the hit point at SABOTAGE_DIST and plays SABOTAGE with that weapon. When canUse is
 * false, a TRASH step follows that clears the owner's weapon frame. A ranged weapon sends the
 * owner back to the zero point, and a 0.01 idle ends the sequence. In fast view, or with units or
 * data missing, the target simply loses its weapon.
 */
using Logic;
using GameUtils;
using Geom2d;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class SabotageCmd : AbilityCmd
  {
		const int SABOTAGE_DIST = 0;

		public SabotageCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : 
			base (battle, type, owner, target, cmdData) {
		}

		public override bool init(bool fastView) {
			base.init(fastView);

			var myCmdData = cmdData as BattleSerializer.SabotageCmdSerializer;
			if (!fastView && owner != null && target != null && myCmdData != null) {
				var wpn = target.CurWeapon;
				owner.CurWeapon = wpn;

				var itemProto = GameData.getItemProto(myCmdData.weaponId);

				// hero weapon
				Vector vect = UnitUtils.battleHitPoint(owner, target, SABOTAGE_DIST);
				UnitUtils.startMoving(this, owner, true, false, vect);

				addAction(eAnims.SABOTAGE, 0, IDataParams.Create.Add("wpn", wpn), typeof(SabotageAction));

				if (!myCmdData.canUse) {
					addAction(eAnims.TRASH, 0, IDataParams.Create.Add("func", new TrashAction.trashHandler(trash)));
				}

				if (itemProto != null) {
					if ((itemProto as WeaponProto).isRanged()) {
						UnitUtils.startMoving(this, owner, true, true, new Vector());
					}
				}

				addAction(owner.CurIdleAnim(), 0.01f);

				return true;
			}

			target.takeWeapon(0, fastView);
			return false;
		}

			private void trash() {
			if (owner != null) {
				owner.clip.WeaponFrame = string.Empty;
			}
		}
	}
}
