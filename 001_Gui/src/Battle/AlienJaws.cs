/*
 * Plays a melee bite: the owner moves to a hit point at the target, plays the poke animation,
 * casts when it ends and then moves back. When the serializer's isAcid flag is nonzero, an acid
 * effect starts on the target at the hit. A half-second idle action then shows a popup with the
 * buff name of the ability prototype named jaw. The flag is read by casting cmdData to
 * AlienJawsCmdSerializer, and any other serializer type counts as no acid.
 */
using System;
using Logic;
using Battle;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/**
	 * Атака карточка Чужой "Челюсти", "Щупальце"
	 * 
	 */
	public class AlienJaws : PetAbilityCmd
	{
		/// <summary>
		/// The type argument is ignored; this overload only forwards to the four-argument
		/// constructor.
		/// </summary>
		public AlienJaws(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : this(battle, owner, target, cmdData) {}
		
		public AlienJaws(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			commandType = 59;
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			AlienJawsCmdSerializer ctarget = cmdData as AlienJawsCmdSerializer;
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.POKE);
			// An offset of zero falls back to 145; in every case the absolute value is used as the
			// approach distance.
			if(shift == 0) {
				shift = 145;
			}
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos);
			
			UnitAction botherAct = addAction(GameEnum.eAnims.POKE);
			botherAct.useShift = false;
			botherAct.addEventListener(GameEvent.ANIMATION_END, doAction);
			
			if(ctarget != null && ctarget.isAcid != 0) {
				// таймер на солидное падение
				UnitAction deadAct = addAction(GameEnum.eAnims.IDLE, 0.5);
				deadAct.addEventListener(GameEvent.CAST_START, onAcid);
			}
			
			GameUtils.UnitUtils.startMoving(this, owner, true, true, new Geom2d.Vector());
		}
		
		private bool doAction(Event evt) {
			AlienJawsCmdSerializer ctarget = cmdData as AlienJawsCmdSerializer;
			UnitAction act = (UnitAction)evt.owner;
			cast(act);
			
			if(ctarget != null && ctarget.isAcid != 0) {
				target.HeroObject.StartEffect("effect_acid", false, null, IDataParams.Create.Add("calibrate", true).Add("cm", false).Add("cw", false));
			}
			return true;
		}
		
		private bool onAcid(Event evt) {
			AbilityProto ap = GameData.abilityProtoByShortName("jaw");
			if(ap != null) {
				createPopupEffect(target, ap.buffName);
			}
			return true;
		}
	}
}
