/*
 * A touch area that, when tapped, opens a common hint form at the touch point showing the text
 * bound to "text". The text wraps at the bound width, or at 800 when that width is zero or
 * negative.
 */
using Geom2d;
using Logic;
using UnityEngine;
using Common;

namespace Gui
{
	[TypeName("hint_area")]
	public class HintAreaWidget : TouchAreaWidget
	{
		[Bind("width")]
		public int TextWidth;
		
		[Bind("text")]
		public string TextId = string.Empty;
		
		protected override void _OnConstructed() {
			base._OnConstructed();
			tapped += _onShowHint;
		}
		
		void _onShowHint(TouchAreaWidget w) {
			CommonHintForm form = HintHelper.createHintForm(this);
			form.SetWidthLimit(TextWidth <= 0 ? 800 : TextWidth);
			form.SetHintedPos(LastTouchPos);
			form.addText(string.Empty).TextId = TextId;
		}
	}
}
