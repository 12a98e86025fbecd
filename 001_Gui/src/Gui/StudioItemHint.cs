/*
 * Builds the parameter section of a studio item hint. Strength, dexterity, talent and vitality
 * come from the StudioItem instance when there is one and from the prototype otherwise. Each is
 * converted by char2str and joined with breaks, and safes also get a capacity line.
 */
using System;
using Graphics;
using Logic;

namespace Gui
{
	public class StudioItemHint : ItemHintForm
	{
		public StudioItemHint()
		: base()
		{
		}
		
		protected override string _makeParamsText(ItemProto proto, Item item)
		{
			var result = String.Empty;
			Logic.StudioItemProto studioProto = proto as Logic.StudioItemProto;
			Logic.StudioItem tempItem = item as Logic.StudioItem;
			if (studioProto != null && proto != null) {
				// A stat whose char2str text is empty is left out. Lines appear in the order
				// strength, dexterity, talent, vitality, and a break is added only between present
				// lines.
				string tempStr = Logic.Item.char2str(tempItem != null ? tempItem.str : studioProto.str);
				string tempDex = Logic.Item.char2str(tempItem != null ? tempItem.dex : studioProto.dex);
				string tempVit = Logic.Item.char2str(tempItem != null ? tempItem.vit : studioProto.vit);
				string tempTall = Logic.Item.char2str(tempItem != null ? tempItem.talent : studioProto.tal);
				
				if (!string.IsNullOrEmpty(tempStr)) {
					result += Common.TextManager.Singleton.ParseAndFormat("LABEL_STR") + ": " + tempStr;
				}
				if (!string.IsNullOrEmpty(tempDex)) {
					if (!string.IsNullOrEmpty(result)) {
						result += "<br>";
					}
					result += Common.TextManager.Singleton.ParseAndFormat("LABEL_DEX") + ": " + tempDex;
				}
				if (!string.IsNullOrEmpty(tempTall)) {
					if (!string.IsNullOrEmpty(result)) {
						result += "<br>";
					}
					result += Common.TextManager.Singleton.ParseAndFormat("LABEL_TAL") + ": " + tempTall;
				}
				if (!string.IsNullOrEmpty(tempVit)) {
					if (!string.IsNullOrEmpty(result)) {
						result += "<br>";
					}
					result += Common.TextManager.Singleton.ParseAndFormat("LABEL_VIT") + ": " + tempVit;
				}
				
				if (studioProto.isSafe())
				{
					if (!string.IsNullOrEmpty(result)) {
						result += "<br>";
					}
					// An instance shows its current money with a medium currency icon. A prototype
					// instead expands the capacity text's placeholders from its own hints through
					// _OnContextParam, with the icon passed as a format argument.
					if (tempItem != null)
						result += Common.TextManager.Singleton.ParseAndFormat("HINT_SAFE_CAPACITY_INSTANCE", (tempItem.money.ToString() + 
						                                                                                      Logic.GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM)));
					else
					{
						string tempMoney = Common.TextManager.Singleton.ParseAndFormat("HINT_SAFE_CAPACITY", delegate(string name, ref string val, ref bool res)
						                                                               {
						                                                               	_OnContextParam(name, ref val, ref res, studioProto.hints, studioProto.hints);
						                                                               }, Logic.GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, Logic.GameRender.IconSize.MEDIUM));
						result += tempMoney;
					}
				}
			}
			return result;
		}
		
	}
}
