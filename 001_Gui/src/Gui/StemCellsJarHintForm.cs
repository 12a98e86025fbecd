/*
 * Shows a hint for a stem cell jar prototype: its localized tag name, 10 units of space, then its
 * localized description. Null data adds nothing.
 */
using Common;
using Graphics;
using Logic;
using UnityEngine;

namespace Gui
{
	public class StemCellsJarHintForm : CommonHintForm
	{
		public StemCellsJarHintForm()
		: base()
		{
		}
		
		public void Init(StemCellJarProto data)
		{
			if(data != null)
			{
				addText(TextManager.Singleton.ParseAndFormat(data.getJarTagName()), HorzAlign.Left, UnityEngine.Color.black, 12, true);
				addSpace(10);
				addText(TextManager.Singleton.ParseAndFormat(data.getJarTagDesc()), HorzAlign.Default, UnityEngine.Color.black, 12, false);
			}
		}
	}
}
