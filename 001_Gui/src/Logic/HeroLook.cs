/*
 * Extends unit render data with a hero id and grId and copies look fields from a battle serializer
 * record or from another HeroLook. The hero resource key is HERO for sex 0 and HERO_GIRL
 * otherwise.
 */
using UnityEngine;
using Logic;

namespace Logic {
	public class HeroLook : UnitRenderData
	{
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public int grId;

		public HeroLook () { }

		public HeroLook(HeroLook other) {
			initHeroLook(other);
		}

        public void init(BattleSerializer.HeroSerializer hero)
		{
            id = hero.Hid;
            name = hero.Name;
            classID = hero.ClassID;
            sex = hero.Sex;
			equip = hero.Equip;
            colors = hero.Colors;
            lvl = hero.Lvl;
		}

		public override int getId() {
			return id;
		}

		/// <summary>
		/// A look counts as initialised only with a positive id in addition to the base check.
		/// </summary>
		public override bool isInited (){
			return id > 0 && base.isInited();
		}

		public override void initHeroLook(HeroLook look) {
			if (look == null) return;
			id = look.id;
			grId = look.grId;
			base.initHeroLook(look);
		}

		public string resourceId() {
			return getResID(sex);
		}

		public static string getResID(int sex) {
			return sex == 0 ? "HERO" : "HERO_GIRL";
		}
	}
}
