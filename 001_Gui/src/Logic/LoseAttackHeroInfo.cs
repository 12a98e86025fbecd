/*
 * Binds the lost money and the best-robbery flag from the short keys m and b. When field a holds a
 * HeroShortProtocolModel, it is turned into a HeroLook through GameData.parseHero.
 */
using UnityEngine;
using Logic.ProtocolModels;
using static GameCore;
using Logic;

namespace Logic {
	public class LoseAttackHeroInfo : AbstractData {
		
		[PropertyBinder("m")]
		public int lostMoney;
		[PropertyBinder("b")]
		public bool isBestRobbery;


		public HeroLook hero;
	
		public LoseAttackHeroInfo () {
		}
		
		/// <summary>
		/// Field a of any other type goes to the base binder.
		/// </summary>
		protected override bool _parseElement(string fieldName, object fieldValue) {
			if (fieldName == "a" && fieldValue is HeroShortProtocolModel) {
				HeroShortProtocolModel protocol = fieldValue as HeroShortProtocolModel;
				PropertyBinder pb = new PropertyBinder(protocol);
				hero = GameData.parseHero(pb, protocol, protocol.id, true);
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}
	}
}
