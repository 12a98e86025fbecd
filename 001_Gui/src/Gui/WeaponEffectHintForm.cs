/*
 * Shows a hint for a weapon effect: the item's icon, its localized name at size 14, then a
 * centered effect text. A zero id or an unknown prototype adds nothing. The width limit is raised
 * by 100 over the base value.
 */
using Logic;
using UnityEngine;
using Common;
using Graphics;

namespace Gui
{
	public class WeaponEffectHintForm : CommonHintForm
	{
		public WeaponEffectHintForm()
		: base()
		{
			_widthLimit += 100;
		}
		
		public void Init(int protoId)
		{
			if(protoId != 0)
			{
				var proto = GameData.getItemProto(protoId);
				
				if(proto != null)
				{
					addText(GameRender.GetItemIcon(proto, -1), HorzAlign.Left, Color.black, 12, false);
					
					addText(TextManager.Singleton.GetText(proto.name), HorzAlign.Left, UnityEngine.Color.black, 14, true);
					addText("<br>" + TextManager.Singleton.GetText("BATTLE_HINT_WEAPON_EFFECT"), HorzAlign.Center, UnityEngine.Color.black, 12, false);
				}
			}
		}
		
		private void _OnContextParam(string theName, ref string theValue, ref bool theResult,IHintData hintData , IHintData defaultData)
		{
			// Resolves a placeholder name through HintHelper.ParseHintContext, using hintData with
			// defaultData as the fallback.
			HintHelper.ParseHintContext(theName, hintData, defaultData, false, 0, ref theValue);
		}
	}
}
