/*
 * Builds a weapon's hint text from damage and accuracy, hit count, the loaded charge and the
 * weapon ability, as lines joined by <br>. The description is extended with a battle cells hint.
 */
using Common;

namespace Gui
{
	public class WeaponHintForm : ItemHintForm
	{
		public WeaponHintForm ()
		{
		}
		
		protected override string _makeParamsText(Logic.ItemProto proto, Logic.Item item)
		{
			string text = string.Empty;
			// Placeholders resolve from the item's hints when an item is given, otherwise from the
			// proto's, with the proto's hints passed as the second source.
			text += TextManager.Singleton.ParseAndFormat("LABEL_HINT_DAMAGE") + TextManager.Singleton.ParseAndFormat(": {damMin}-{damMax}", null, (string name, ref string val, ref bool res) => _OnContextParam(name, ref val, ref res, item != null ? item.hints : proto.hints, proto.hints)) + "<br>";
			text += TextManager.Singleton.ParseAndFormat("LABEL_HINT_ACCURACY") + TextManager.Singleton.ParseAndFormat(": {accuracy}%", null, (string name, ref string val, ref bool res) => _OnContextParam(name, ref val, ref res, item != null ? item.hints : proto.hints, proto.hints));
			Logic.Weapon weapon = item as Logic.Weapon;
			Logic.WeaponProto weaponProto = proto as Logic.WeaponProto;
			// When the item is a weapon, its hit count wins over the proto's; with neither, the
			// count is 0 and the line is left out.
			int hits = weapon != null ? weapon.hits : weaponProto != null ? weaponProto.hitCount : 0;
			if (hits > 0)
				text += "<br>" + TextManager.Singleton.ParseAndFormat("LABEL_WEAPON_HITS_COUNT", hits);
			
			if (weapon != null && weapon.chrgId > 0)
			{
				Logic.ChargeItemProto charge = Logic.GameData.getItemProto(weapon.chrgId) as Logic.ChargeItemProto;
				if (charge != null)
				{
					// Placeholders in the charge hint that ParseHintContext can't resolve are
					// replaced with an empty string.
					text += "<br>" + FormattedText.getColored(TextManager.Singleton.ParseAndFormat(charge.name), Logic.HintHelper.LIGHTGREEN_COLOR) + ": " + TextManager.Singleton.ParseAndFormat(charge.shortHint, delegate(string name,ref string val,ref bool res) {
						if (Logic.HintHelper.ParseHintContext(name, null, charge.Hints, false, 0U, ref val)) {
							res = true;
							return;
						}
						val = string.Empty;
						res = true;
					});
				}
			}
			
			if (weaponProto != null && weaponProto.abilityId > 0)
			{
				// A proto without an item, or a weapon without an ability, uses level 0 and no
				// hint data.
				int abilLvl = (weapon != null && weapon.abil != null) ? weapon.abil.lvl : 0;
				Logic.IHintData hintData = (weapon != null && weapon.abil != null && weapon.abil.HintData != null) ? weapon.abil.HintData : null;
				text += "<br>" + _abilText(weaponProto.abilityId, abilLvl, hintData);
			}
			
			return text;
		}
		
		private string _abilText(int protoId, int level, Logic.IHintData hintData)
		{
			Logic.AbilityProto proto = Logic.GameData.abilityProto(protoId);
			
			string text = string.Empty;
			
			// An unknown ability proto gives an empty string; otherwise the result is the colored
			// name, plus ": " and the parsed hint when there is one.
			if (proto != null && protoId > 0)
			{
				text = FormattedText.getColored(TextManager.Singleton.ParseAndFormat(proto.name), Logic.HintHelper.LIGHTGREEN_COLOR);
				if (!string.IsNullOrEmpty(proto.hint))
				{
					string sAbilText = TextManager.Singleton.ParseAndFormat(proto.hint, delegate(string name,ref string val,ref bool res) { _OnContextParam(name, ref val, ref res, hintData, proto.hints); });
					text += ": " + sAbilText;
				}
			}
			
			return text;
		}
		
		protected override string _makeDescText(Logic.ItemProto proto, Logic.Item item)
		{
			return base._makeDescText(proto, item) + "<br>" + FormattedText.getColored(TextManager.Singleton.GetText("STUDIO_INVENTORY_BATTLE_CELLS_ORDER_HINT"), Logic.HintHelper.LIGHTBLUE_COLOR);
		}
	}
}
