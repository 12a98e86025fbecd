/*
 * Hot news side widget whose button opens the totalizator.
 */
using System;

using UnityEngine;

using Common;
using Logic;

namespace Gui
{
	[TypeName("TotalizatorWidget")]
	public class TotalizatorWidget : AnchorWidget
	{
		[BindWidget("button")]
		ButtonWidget _btn = null;
		
		public TotalizatorWidget() : base()
		{}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("HotNews/TotalizatorWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_btn.pressed += _ButtonPress;
		}
			
		protected void _ButtonPress(ButtonWidget actionButton)
		{
			ToteHandler.ShowTotalizator();
		}
		
		/// <summary>
		/// Adds a handler alongside _ButtonPress, so both run on a press; nothing is added if the
		/// button wasn't bound.
		/// </summary>
		public void ButtonPressedSubscribe(Action<ButtonWidget> action)
		{
			if (_btn != null)
				_btn.pressed += action;
		}
	}
}
