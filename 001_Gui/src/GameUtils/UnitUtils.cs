/*
 * Helpers for moving and placing battle units. startMoving queues an optional run-start animation,
 * the move itself and an optional run-end animation, either through a battle command or directly
 * on the unit; its shorter overloads fill in defaults. The geometry helpers compare units by
 * current plus start position, use half the sum of two unit sizes as the minimum distance, and
 * build hit, protect, hurt and throw points from that. Most helpers return an empty or zero result
 * when a unit is null.
 */
using System;
using Battle;

namespace GameUtils
{
	public static class UnitUtils
	{
		public static UnitAction startMoving(BattleCommand cmd, BattleUnit unit, bool needBegin = true, bool needEnd = true, Geom2d.Vector point = default(Geom2d.Vector))
		{
			return startMoving(cmd, unit, needBegin, needEnd, point, 1);
		}

		/// <summary>
		/// Overload chain defaults: speed coefficient 1, then the RUN animation, then speed 0.
		/// </summary>
		public static UnitAction startMoving(BattleCommand cmd, BattleUnit unit, bool needBegin, bool needEnd, Geom2d.Vector point, double speedCoeff)
		{
			return startMoving(cmd, unit, needBegin, needEnd, point, speedCoeff, Logic.GameEnum.eAnims.RUN);
		}

		public static UnitAction startMoving(BattleCommand cmd, BattleUnit unit, bool needBegin, bool needEnd, Geom2d.Vector point, double speedCoeff, Logic.GameEnum.eAnims moveAnim)
		{
			return startMoving(cmd, unit, needBegin, needEnd, point, speedCoeff, moveAnim, 0);
		}

		public static UnitAction startMoving(BattleCommand cmd, BattleUnit unit, bool needBegin, bool needEnd, Geom2d.Vector point, double speedCoeff, Logic.GameEnum.eAnims moveAnim, double speed)
		{
			UnitAction moveAction = null;

			// Run-start is queued only when asked for and only when the unit's clip has that
			// animation; otherwise the move starts at once.
			if (needBegin)
			{
				if (unit.clip.IsAnimExist(Logic.GameEnum.eAnims.RUN_START))
				{
					if (cmd != null)
					{
						cmd.addUnitAction(unit, Logic.GameEnum.eAnims.RUN_START);
					}
					else
					{
						unit.addAction(UnitAction.createAction(unit, null, Logic.GameEnum.eAnims.RUN_START));
					}
				}
			}

			// Speed coefficient, speed and target point travel with the action, which is created
			// as a MoveAction.
			var param = Logic.IDataParams.Create.Add("speedCoeff", speedCoeff).Add("speed", speed).Add("movePt", point);

			// With a command, the action is registered through it; without one, it is created and
			// added to the unit's own queue.
			if (cmd != null)
			{
				moveAction = cmd.addUnitAction(unit, moveAnim, 0.1, param, typeof (MoveAction));
			}
			else
			{
				moveAction = UnitAction.createAction(unit, null, moveAnim, 0.1, param, typeof(MoveAction));
				unit.addAction(moveAction);
			}

			if (needEnd)
			{
				if (unit.clip.IsAnimExist(Logic.GameEnum.eAnims.RUN_END))
				{
					if (cmd != null)
					{
						cmd.addUnitAction(unit, Logic.GameEnum.eAnims.RUN_END);
					}
					else
					{
						unit.addAction(UnitAction.createAction(unit, null, Logic.GameEnum.eAnims.RUN_END));
					}
				}
			}
			// Returns only the move action, never the start or end ones.
			return moveAction;
		}

		public static float getShiftOffset(BattleUnit owner)
		{
			return getShiftOffset(owner, Logic.GameEnum.eAnims.UNKNOWN);
		}

		/// <summary>
		/// Reads the width of the "anims.shift" child, scaled by the object's zoom. A non-negative
		/// anim is set first and the unit is put back to idle afterwards.
		/// </summary>
		public static float getShiftOffset(BattleUnit owner, Logic.GameEnum.eAnims anim)
		{
			float result = 0;
			if (owner == null)
				return result;

			if (anim >= 0)
			{
				owner.clip.SetCurAnim(anim, false);
			}

			// читаем смещение юнитов при хите.
			if (owner.HeroObject.IsChildExists("anims.shift"))
			{
				Geom2d.Rect bbox = owner.clip.HeroObject.GetChildBBox("anims.shift", false);
				// The local box decides direction: width 40 with its left edge at -20 or less
				// counts as reversed, and the result is negated.
				bool reverse = bbox.pt00.x <= -bbox.Width/2.0f;
				bbox = owner.clip.HeroObject.GetChildBBox("anims.shift");
				result = bbox.Width * owner.clip.HeroObject.Zoom;
				if (reverse)
				{
					result = -result;
				}
			}

			if (anim >= 0)
			{
				owner.Animate(owner.CurIdleAnim());	//reset animation
			}

			// Right-side units mirror the sign again.
			if (owner.IsRight)
			{
				result = -result;
			}
			return result;
		}
		
		public static Geom2d.Vector battleHitPoint(BattleUnit owner, BattleUnit target, int wpnSize)
		{
			// Owner's current position plus the offset to the target, then the hit distance along
			// x and 1 along y.
			var result = calcUnitOffset(owner, target);
			result += owner.CurPos;

			result += new Geom2d.Vector(batleHitDistance(owner, target, wpnSize), 1);
			return result;
		}

		public static Geom2d.Vector calcUnitOffset(BattleUnit owner, BattleUnit target)
		{
			if (owner != null && target != null)
			{
				// Both units' current and start positions are summed, so each side is compared in
				// the same frame.
				return target.CurPos + target.getStartPos() - (owner.CurPos + owner.getStartPos());
			}
			else
			{
				return Geom2d.Vector.Empty;
			}
		}

		public static Geom2d.Vector battleDistance(BattleUnit owner, BattleUnit target)
		{
			var res = calcUnitOffset(owner, target);
			// Absolute components only; the side information is dropped.
			res.x = Math.Abs(res.x);
			res.y = Math.Abs(res.y);
			return res;
		}

		public static float calcHurtOffset(BattleUnit owner, float width, float max_offs)
		{
			var side = owner.IsLeft ? -1 : 1;
			var pos = owner.HeroObject.Position;
			// side is -1 for left units and 1 for right ones, so bound keeps the unit unitSize
			// plus 10 inside half of width.
			var bound = side * (width/2.0f - (int)owner.unitSize - 10);
			pos.x += (int)(side * max_offs);
			// Example: width 800, unitSize 60, right unit at x 250, max_offs 100 gives bound 330
			// and pos.x 350, clamped to 330. The result is relative to the anchor.
			if (owner.IsLeft)
			{
				pos.x = Math.Max(pos.x, bound); 
			}
			else
			{
				pos.x = Math.Min(pos.x, bound);
			}
			return pos.x - owner.AnchorPoint.x;
		}

		public static float calcProtectHurtOffset(BattleUnit owner, BattleUnit covered, float max_offs)
		{
			var side = owner.IsLeft ? -1 : 1;
			if (covered != null)
			{
				var dist = battleDistance(owner, covered);
				// The cast happens before dividing, so this is integer division: sizes 61 and 0
				// give 30.
				dist.x -= (int)(owner.unitSize + covered.unitSize)/2;
				if (dist.x < 0)
				{
					dist.x = 0;
				}
				// The push is limited to the free gap. Example: distance 100, sizes 60 and 40,
				// max_offs 80 give a gap of 50, so a left unit returns CurPos.x - 50. A null
				// covered unit returns 0.
				if (max_offs > dist.x)
				{
					max_offs = dist.x;
				}
				max_offs *= side;
				return owner.CurPos.x + max_offs;
			}
			return 0;
		}

		public static float batleHitDistance(BattleUnit owner, BattleUnit target, int wpnSize)
		{
			var result = battleMinDist(owner, target) + wpnSize;
			if (owner != null && target != null)
			{
				// Example: sizes 60 and 40 with wpnSize 10 give 60, negated when the owner starts
				// left of the target.
				if (owner.getStartPos().x < target.getStartPos().x)
				{
					result = -result;
				}
			}

			return result;
		}

		public static float battleMinDist(BattleUnit owner, BattleUnit target)
		{
			if (owner != null && target != null)
			{
				// Half the summed sizes; 0 when either unit is null.
				return ((float)(owner.unitSize + target.unitSize))/2;
			}
			else
			{
				return 0;
			}
		}

		public static Geom2d.Vector battleProtectPoint(BattleUnit protector, BattleUnit target, int dist)
		{
			var result = UnitUtils.calcUnitOffset(protector, target);
			result.Offset(protector.CurPos);
			var shift = (int)UnitUtils.battleMinDist(protector, target) + dist;
			// The shift is positive when the target is on the left and negative otherwise; y moves
			// by 1.
			result.Offset(target.IsLeft ? shift : -shift, 1);
			return result;
		}

		public static Geom2d.Vector calcThrowPoint(BattleUnit owner, BattleUnit target)
		{
			if (owner != null && target != null)
			{
				var tb = target.HeroObject.GetChildBBox("");
				const float hc = 0.75f; 
				// Horizontal center of the target's box. Vertically, 0.75 weights pt00.y, so
				// pt00.y -100 and pt11.y 0 give -75.
				var point = new Geom2d.Vector((tb.pt00.x + tb.pt11.x) /2, (int)(tb.pt00.y * hc + tb.pt11.y * (1 - hc)));
				// Scaled by zoom, then moved by the object's position truncated to int.
				point *= target.HeroObject.Zoom;
				point.x += (int)(target.HeroObject.X);
				point.y += (int)(target.HeroObject.Y);
				return point;
			}
			// A null unit gives a default vector.
			return new Geom2d.Vector();
		}
	}
}
