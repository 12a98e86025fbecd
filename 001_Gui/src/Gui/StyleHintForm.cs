/*
 * Shows a hint for a hero class: the class name inserted into a header text, 10 units of space,
 * then a gray centered description. The description key is built from the upper-cased label, e.g.
 * label "x" gives "HINT_X_DESC".
 */
using System;
using Common;
using Graphics;
using Logic;
using UnityEngine;

namespace Gui
{
	public class StyleHintForm : CommonHintForm
	{
		public StyleHintForm()
		: base()
		{
		}
		
		public void Init(HeroClassData data)
		{
			if(data != null)
			{
				addText(TextManager.Singleton.ParseAndFormat("HINT_STYLE_TEXT", TextManager.Singleton.ParseAndFormat(data.name)), HorzAlign.Left, UnityEngine.Color.black, 12, true);
				addSpace(10);
				string typeText = TextManager.Singleton.ParseAndFormat("HINT_" + data.label.ToUpperInvariant() + "_DESC");
				addText(FormattedText.getColored(typeText, HintHelper.GRAY_COLOR), HorzAlign.Center, UnityEngine.Color.black, 12, false);
			}
		}
	}
}
