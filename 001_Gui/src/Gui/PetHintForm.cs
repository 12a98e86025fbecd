/*
 * Builds the hover hint for a pet item by overriding the title, type, parameter and description
 * sections of the item hint base. The title gets an upgrade suffix. The type section adds the pet
 * level, and also experience when the hint is not shown in a battle or market context. The
 * parameter section lists stats, crit, the weapon ability hint and pet effects. When a localized
 * hint contains the "skill" tag, _OnContextParam answers with the ability list from
 * _makeAbilsText, and each ability's own hint is expanded through that same callback.
 */
using System;
using Common;
using Graphics;
using Logic;
using UnityEngine;

namespace Gui
{
	public class PetHintForm : ItemHintForm
	{
		/// <summary>
		/// Context parameter name that _OnContextParam answers with the pet's ability list instead
		/// of passing it to the base handler.
		/// </summary>
		protected const string TEXT_TAG_ABILS = "skill";
		
		public PetHintForm()
		: base()
		{
		} 
 				
		protected override void _updateTitle() 
		{
			string title;
			Logic.Pet pet = _item as Logic.Pet;
			// The suffix appears only for a Pet instance with a positive upgrade level, e.g. level
			// 2 gives "Name +2". Prototype-only hints and level 0 show the plain name.
			if (pet != null && pet.getUpgradedLevel() > 0) {
				title = TextManager.Singleton.ParseAndFormat(_proto.name) + " +" + pet.getUpgradedLevel();
			} else {
				title = TextManager.Singleton.ParseAndFormat(_proto.name);
			}
			addText(title, HorzAlign.Left, Color.black, 12, true);
			addSpace(10);
		}
		
		protected override string _makeTypeText(ItemProto proto, Item item)
		{	
			Logic.Pet pet = item as Logic.Pet;
			string dataText = base._makeTypeText(proto, item);
			if (pet != null)
			{
				bool contextBattle = false;
				if (_hintParams != null)
				{
					// Experience is hidden in battle or market hints. Without hint params both
					// checks are skipped and experience is shown.
					contextBattle = _checkHintParam<bool>("battle") || _checkHintParam<bool>("market");
				}

				HeroData owner = item.hero;
				// The level line is colored with REQ_COLOR only when the reported requirement kind
				// is REQ_LEVEL. Other kinds leave it uncolored here.
				int reqKind = proto.checkRequirements(owner, item);
				string text = TextManager.Singleton.ParseAndFormat("LABEL_LEVEL") + ": " + pet.lvl;
				if (reqKind == (int)Logic.ItemProto.ReqKind.REQ_LEVEL)
				{
					text = FormattedText.getColored(text, HintHelper.REQ_COLOR);
				}
				dataText = dataText + "<br>" + text;
							
				if (!contextBattle)
				{
					string expText = pet.exp.ToString() + "/" + pet.expNext.ToString();
					// Experience reads "MAX" once the owner's level is not above the pet's, e.g.
					// owner 10 and pet 10 give MAX. With no owner the exp/expNext pair is always
					// shown.
					if (owner != null && owner.lvl <= pet.lvl)
					{
						expText = "MAX";
					}
					dataText = dataText + "<br>" + TextManager.Singleton.ParseAndFormat("LABEL_EXP") + ": " + expText;
				}
			}	
			return dataText;			
		}
		
		private string _makeChar(string label, int total)
		{
			return _makeChar(label, total, 0);
		}
		
		private string _makeChar(string label, int total, int bonus)
		{
			return _makeChar(label, total, bonus, HintHelper.LIGHTGREEN_COLOR);
		}
							
		/// <summary>
		/// Shows the base value total minus bonus, then a colored " +bonus" when bonus is positive.
		/// For example, total 15 and bonus 3 give "Label: 12 +3". A zero bonus prints only the
		/// total.
		/// </summary>
		private string _makeChar(string label, int total, int bonus, uint color)
		{		
			return TextManager.Singleton.ParseAndFormat(label) + ": " + (total - bonus).ToString() + 
			(bonus > 0 ? FormattedText.getColored(" +" + bonus.ToString(), color) : String.Empty);
		}
		
		protected override string _makeParamsText(ItemProto proto, Item item)
		{	
			Logic.Pet pet = item as Logic.Pet;
			PetProto petProto = proto as PetProto;
			
			// The colored section header is always emitted, even when neither a Pet nor a PetProto
			// is available.
			string result = FormattedText.getColored(TextManager.Singleton.ParseAndFormat("LABEL_HINT_PARAMS"), HintHelper.LIGHTBLUE_COLOR) + "<br>";
			string abilHint = string.Empty;
			if (petProto != null ) {
				if (petProto.weapon > 0) {
					Logic.WeaponProto weapon = Logic.GameData.getItemProto(petProto.weapon) as Logic.WeaponProto;
					if (weapon != null && weapon.abilityId > 0) {
						Logic.AbilityProto ability = Logic.GameData.abilityProto(weapon.abilityId);
						// The weapon ability is taken from the prototype's weapon. Its
						// placeholders use the instance's hint data when a Pet exists and the
						// prototype's otherwise, and they are expanded only once those hints
						// report as initialized.
						IHintData hintData = pet != null ? pet.wpnAbilityHint : petProto.wpnAbilityHint;
						if (ability != null && hintData.hintsInited()) {
							abilHint = TextManager.Singleton.ParseAndFormat(ability.hint, delegate(string name, ref string val, ref bool res) {
								_OnContextParam(name, ref val, ref res, hintData, hintData);
							});
						}
					}
				}
			}
							
			if (pet != null)
			{
				result = result + _makeChar("LABEL_STR", pet.str, pet.strb) + "<br>";
				result = result + _makeChar("LABEL_DEX", pet.dex, pet.dexb) + "<br>";
				result = result + _makeChar("LABEL_PERSTSTENCE", pet.vit, pet.vitb) + "<br>";
				// Crit falls back to the prototype's crit when the instance value is zero or less,
				// and to 0 when there is no prototype.
				result += _makeChar("LABEL_CRIT", pet.crit > 0 ? pet.crit :  petProto != null ? petProto.crit : 0);
				if (!string.IsNullOrEmpty(abilHint))
				{
					result = result + "<br>" + abilHint;
				}
				
				// Effect texts are joined with single breaks and placed after two breaks and a
				// header. A non-null but empty effect list still adds the header with no text
				// under it.
				if (pet.effects != null)
				{
					string effects = String.Empty;
					foreach (PetEffect effect in pet.effects)
					{
						if (!string.IsNullOrEmpty(effects))
						{
							effects += "<br>";
						}
						effects += effect.buildText();
					}
					
					result = result + FormattedText.BrMulty(2) + FormattedText.getColored(TextManager.Singleton.ParseAndFormat("HINT_PET_EFFECTS_TEXT"), HintHelper.LIGHTBLUE_COLOR) + 
						"<br>" + FormattedText.getColored(effects, HintHelper.LIGHTGREEN_COLOR);
				}
			}
			else if (petProto != null)
			{
				result = result + _makeChar("LABEL_STR", petProto.str) + "<br>";
				result = result + _makeChar("LABEL_DEX", petProto.dex) + "<br>";
				result = result + _makeChar("LABEL_PERSTSTENCE", petProto.vit) + "<br>";
				result += _makeChar("LABEL_CRIT", petProto.crit);
				if (!string.IsNullOrEmpty(abilHint))
				{
					result = result + "<br>" + abilHint;
				}
			}

			return result;				
		}
		
		/// <summary>
		/// Only the "skill" tag is answered here; it is built from the form's own _proto and _item,
		/// ignoring the data arguments. Every other name goes to the base handler with the supplied
		/// hint data.
		/// </summary>
		protected override void _OnContextParam(string theName, ref string theValue, ref bool theResult, Logic.IHintData data, Logic.IHintData defaultData)
		{
			switch (theName)
			{
				case TEXT_TAG_ABILS:
				{
					theValue = _makeAbilsText(_proto, _item);
					theResult = true;			
				}
				break;				
				
				default:
				{
					base._OnContextParam(theName, ref theValue, ref theResult, data, defaultData);
				}
				break;
			}
		}
		
		/// <summary>
		/// For a Pet instance, a slot is listed only when both the pet's slot level and the
		/// prototype's ability id are positive, and it carries that level and the slot's hint data.
		/// For a prototype, only names of positive ids are listed. Lines are joined by breaks, and
		/// a non-empty list gets a leading break and a header.
		/// </summary>
		private string _makeAbilsText(ItemProto proto, Item item)
		{
			string resultText = string.Empty;
			Logic.PetProto petProto = proto as Logic.PetProto;
			Logic.Pet pet = item as Logic.Pet;
			if (petProto != null) {
				if (pet != null) {
					if (pet.abl1 > 0 && petProto.ability1 > 0) {
						resultText += _abilText(petProto.ability1, pet.abl1, pet.ability1Hint);
					}
					if (pet.abl2 > 0 && petProto.ability2 > 0) {
						if (!string.IsNullOrEmpty(resultText)) {
							resultText += "<br>";
						}
						resultText += _abilText(petProto.ability2, pet.abl2, pet.ability2Hint);
					}
					if (pet.abl3 > 0 && petProto.ability3 > 0) {
						if (!string.IsNullOrEmpty(resultText)) {
							resultText += "<br>";
						}
						resultText += _abilText(petProto.ability3, pet.abl3, pet.ability3Hint);
					}	
				} else { // в базе
					if (petProto.ability1 > 0) {
						resultText += _abilText(petProto.ability1);
					}
					if (petProto.ability2 > 0) {
						if (!String.IsNullOrEmpty(resultText)) {
							resultText += "<br>";
						}
						resultText += _abilText(petProto.ability2);
					}
					if (petProto.ability3 > 0) {
						if (!String.IsNullOrEmpty(resultText)) {
							resultText += "<br>";
						}
						resultText += _abilText(petProto.ability3);
					}
				}
			}
			if (!string.IsNullOrEmpty(resultText))
			{
				resultText = "<br>" + FormattedText.getColored(TextManager.Singleton.ParseAndFormat("LABEL_HINT_ABILITIES"), Logic.HintHelper.LIGHTBLUE_COLOR) + "<br>" + resultText;
			}
			return resultText;
		}
		
		private string _abilText(int protoId)
		{
			return _abilText(protoId, 0, null);
		}
		
		/// <summary>
		/// Returns an empty string when the id is not positive or no ability prototype is found.
		/// The level and expanded hint appear only when level is above 0, so the prototype overload
		/// gives just the colored name. Placeholders use the given hint data with the ability
		/// prototype's hints as the default.
		/// </summary>
		private string _abilText(int protoId, int level, Logic.IHintData hint)
		{
			Logic.AbilityProto proto = Logic.GameData.abilityProto(protoId);
			string result = string.Empty;
			if (proto != null && protoId > 0) {
				result = FormattedText.getColored(TextManager.Singleton.ParseAndFormat(proto.name), HintHelper.LIGHTGREEN_COLOR);
				if (level > 0) {
					result = result + " " + TextManager.Singleton.ParseAndFormat("LABEL_LVL_BRACES", level);
					if (proto.hint != null) {
						result = result + ":\n" + TextManager.Singleton.ParseAndFormat(proto.hint, delegate(string name, ref string val, ref bool res) {
							_OnContextParam(name, ref val, ref res, hint, proto.hints);
						});
					}
				}

			}
			return result;
		}
		
		protected override string _makeDescText(ItemProto proto, Item item)
		{
			// Base description, a break, then a light-blue line about the order of battle cells in
			// the inventory.
			string result = base._makeDescText(proto, item) + "<br>";
			result += FormattedText.getColored(TextManager.Singleton.GetText("STUDIO_INVENTORY_BATTLE_CELLS_ORDER_HINT"), HintHelper.LIGHTBLUE_COLOR);
			return result;
		}
		
	}
}
