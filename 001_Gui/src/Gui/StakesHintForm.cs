/*
 * Builds a hint listing the player's totalizator stakes. It shows a header, then one row per stake
 * button with a positive server value, giving the hero's name and the staked amount in the given
 * currency. Rows are stacked vertically inside one anchor widget that is added as a single line
 * and then set to the row width.
 */
using Common;
using Graphics;
using Logic;
using UnityEngine;

namespace Gui
{
	public class StakesHintForm : CommonHintForm
	{
		protected const int _fontSize = 12;
		protected const int _paramsWidth = 500;
		
		public StakesHintForm()
		: base()
		{
			_widthLimit = 700;
		}
		
		public void Init(StackWidget buttonsStack, int minStake, GameRender.CurrencyType currencyType)
		{
			var text = TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_YOUR_STAKES") + ":";
			addText(text, HorzAlign.Left, UnityEngine.Color.black, _fontSize, true);	
			addSpace(10);

			AnchorWidget anchor = Widget.Spawn<AnchorWidget>();	
			
			//заполняем только непустые
			var child = buttonsStack.FirstChild;
			// Walks the stack's children as a linked list. Children that are not stake buttons,
			// have no positive value or whose hero is not found produce no row.
			for (int i = 0;  child != null; i++, child = child.Next)
			{
				var btn = child.Value as TotalizatorStakeButtonWidget;
				if (btn != null && btn.getServerValue() > 0)
				{
					HeroData hero = GameData.getHero(btn.getHeroId());
					if (hero != null)
					{
						// The amount is minStake times the button's server value, e.g. 100 × 3
						// gives "300" followed by the small currency icon.
						var val = (minStake * btn.getServerValue()).ToString() + GameRender.GetCurrencyIcon(currencyType, GameRender.IconSize.SMALL);
						_addParam(hero.name, val, anchor);
					}
				}				
			}
			
			addLine(anchor);
			anchor.Width = _paramsWidth;
		}
		
		/// <summary>
		/// Builds one label/value row, label anchored left and value right. With no owner the row
		/// becomes its own line. Otherwise it is placed at the owner's current height and the owner
		/// grows by the row height, so rows stack top to bottom.
		/// </summary>
		protected Widget _addParam(string label, string val, AnchorWidget owner)
		{
			TextWidget labelWidget = Widget.Spawn<TextWidget>();	
			_setTextParams(labelWidget, label + ":", HorzAlign.Default, UnityEngine.Color.black, _fontSize, true, 0);

			float height = 0;
			Geom2d.Size actualSize = labelWidget.GetActualSize(999);
			labelWidget.Size = actualSize;
			labelWidget.HorzAnchor = WidgetHorzAnchor.Left;
			height += actualSize.Width;

			TextWidget valWidget = Widget.Spawn<TextWidget>();	
			_setTextParams(valWidget, val.ToString(), HorzAlign.Right, UnityEngine.Color.black, _fontSize, false, 0);
			valWidget.HorzAnchor = WidgetHorzAnchor.Right;
			actualSize = valWidget.GetActualSize(999);
			valWidget.Size = actualSize;
			height += actualSize.Width;
			
			AnchorWidget anchor = Widget.Spawn<AnchorWidget>();
			anchor.AutoSize = WidgetAutoSize.Width;
			labelWidget.AttachTo(anchor);		
			valWidget.AttachTo(anchor);	
			// The row height is taken from the value widget's measured size.
			anchor.Height = actualSize.Height;
			anchor.Width = _paramsWidth;
			
			if (owner == null)
			{
				addLine(anchor);
			}
			else
			{
				// The first row resets the owner's height to 0 so stacking starts at the top.
				if (owner.ChildCount == 0)
				{
					owner.Height = 0;
				}
				anchor.AttachTo(owner);
				anchor.Position = new Geom2d.Vector(0, owner.Height);
				owner.Height += anchor.Height; 		
			}
			
			return anchor;
		}
	}
}
