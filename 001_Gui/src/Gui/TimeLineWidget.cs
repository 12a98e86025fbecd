/*
 * Shows one time mark on the concerts timeline; setTime formats the span with
 * TextHelper.MakeTimeDiff and adds a leading minus sign when past is true.
 */
using System;

using Logic;
using Common;

namespace Gui
{
	public class TimeLineWidget : Widget
	{
		[BindWidget("label_time")]
		private TextWidget _lblTime;

		public TimeLineWidget()
		{
		}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Concerts/TimeLineWidget");
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
		}
		
		protected override void _OnDestroy()
		{
			base._OnDestroy();
		}
		
		public void setTime(TimeSpan time, bool past = false)
		{
			if(past)
			{
				_lblTime.Text = "-" + TextHelper.MakeTimeDiff(time, true, false);
			}
			else
			{
				_lblTime.Text = TextHelper.MakeTimeDiff(time, true, false);
			}
		}
	}
}
