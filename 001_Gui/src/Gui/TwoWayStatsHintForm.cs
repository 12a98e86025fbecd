/*
 * Shows a three-column table comparing two teams' battle statistics: left team values, center
 * labels, right team values. Init moves the changed-event subscriptions to the new statistics. A
 * change only invalidates data, and OnUpdateData then clears and rebuilds the content. Content is
 * built only after the form reaches the Constructed age and while both statistics are set.
 * Destroying the form unsubscribes from both statistics and drops the references.
 */
using Common;
using Graphics;
using Logic;
using UnityEngine;

namespace Gui
{
	public sealed class TwoWayStatsHintForm : CommonHintForm
	{
		private const int CENTER_PADDING = 50;
		private const int _fontSize = 12;
		private const int _paramsWidth = 700;
		private Battle.TeamStatistic _leftStat;
		private Battle.TeamStatistic _rightStat;

		public TwoWayStatsHintForm()
		: base()
		{
			_widthLimit = _paramsWidth;
		}
		
		/// <summary>
		/// Measures every string with one temporary widget and returns the size of the widest one;
		/// the height is that entry's height. An empty array gives 0×0.
		/// </summary>
		private Geom2d.Size _ComputeMaxTextSize(string[] arr)
		{
			TextWidget textWidget = Widget.Spawn<TextWidget>();
			Geom2d.Size result = new Geom2d.Size(0, 0);
			for (int i = 0; i < arr.Length; i++)
			{
				_setTextParams(textWidget, arr[i], HorzAlign.Center, Color.black, _fontSize, false, 0);
				Geom2d.Size actualSize = textWidget.GetActualSize(999);
				if (actualSize.Width > result.Width)
				{
					result = actualSize;
				}
			}
			textWidget.Destroy();
			return result;
		}
		
		private void _RespawnContent()
		{
			// Rebuilding before construction is skipped. Clearing happens before the null checks,
			// so a missing statistic leaves the form empty rather than stale.
			if (GetAge() != Age.Constructed)
			{
				return;
			}
			
			_ClearContent();
			
			if (_leftStat == null)
			{
				return;
			}
			
			if (_rightStat == null)
			{
				return;
			}
			
			AnchorWidget anchor = Widget.Spawn<AnchorWidget>();
			var arr1 = new string[]{ _leftStat.Damage.ToString(), _leftStat.Heal.ToString(), _leftStat.BestHit.ToString(), _leftStat.Abilities.ToString() };
			var arr2 = new string[]{ TextManager.Singleton.ParseAndFormat("BATTLE_STAT_TOTAL_DMG"), TextManager.Singleton.ParseAndFormat("BATTLE_STAT_TOTAL_HEAL"), TextManager.Singleton.ParseAndFormat("BATTLE_STAT_MAX_DMG"), TextManager.Singleton.ParseAndFormat("BATTLE_STAT_TOTAL_ABILITIES") };
			var arr3 = new string[]{ _rightStat.Damage.ToString(), _rightStat.Heal.ToString(), _rightStat.BestHit.ToString(), _rightStat.Abilities.ToString() };

			Geom2d.Size size1 = _ComputeMaxTextSize(arr1);
			// size2 is measured on the right team's values (arr3) and size3 on the labels (arr2).
			// The loop pairs them the same way.
			Geom2d.Size size2 = _ComputeMaxTextSize(arr3);
			Geom2d.Size size3 = _ComputeMaxTextSize(arr2);

			// Each of the four rows sits at i times the column height. The value columns are
			// anchored left and right, and the label column is centered and widened by 100 so it
			// keeps 50 of room on each side.
			for (int i = 0; i < arr1.Length; i++)
			{
				TextWidget textWidget = Widget.Spawn<TextWidget>();
				_setTextParams(textWidget, arr1[i], HorzAlign.Right, Color.black, _fontSize, false, 0);
				textWidget.Size = size1;
				textWidget.AttachTo(anchor);
				textWidget.HorzAnchor = WidgetHorzAnchor.Left;
				textWidget.Y = i * size1.Height;

				TextWidget textWidget2 = Widget.Spawn<TextWidget>();
				_setTextParams(textWidget2, arr3[i], HorzAlign.Default, Color.black, _fontSize, false, 0);
				textWidget2.Size = size2;
				textWidget2.AttachTo(anchor);
				textWidget2.HorzAnchor = WidgetHorzAnchor.Right;
				textWidget2.Y = i * size2.Height;

				TextWidget textWidget3 = Widget.Spawn<TextWidget>();
				_setTextParams(textWidget3, arr2[i], HorzAlign.Left, Color.black, _fontSize, false, 0);
				textWidget3.Size = size3;
				textWidget3.Width += 50 + 50;
				textWidget3.AttachTo(anchor);
				textWidget3.HorzAnchor = WidgetHorzAnchor.Center;
				textWidget3.Y = i * size3.Height;
			}

			addText(TextManager.Singleton.ParseAndFormat("BATTLE_STAT_LABEL"), HorzAlign.Left, Color.black, _fontSize, true);
			addSpace(10);
			addLine(anchor);
			// The table width is the three column widths plus 100, e.g. 40 + 40 + 120 + 100 = 300.
			// The height is the row height times the four rows.
			anchor.Width = size1.Width + size2.Width + size3.Width + 50 + 50;
			anchor.Height = size1.Height * arr1.Length;
		}
		
		private void _HandleStatEvent()
		{
			// Only marks the data stale; the rebuild happens later in OnUpdateData.
			InvalidateData();
		}
		
		private void _SubscribeStatEvents()
		{
			if (_leftStat != null)
			{
				_leftStat.changed += _HandleStatEvent;
			}
			if (_rightStat != null)
			{
				_rightStat.changed += _HandleStatEvent;
			}
		}
		
		private void _UnsubscribeStatEvents()
		{
			if (_leftStat != null)
			{
				_leftStat.changed -= _HandleStatEvent;
			}
			if (_rightStat != null)
			{
				_rightStat.changed -= _HandleStatEvent;
			}
		}
		
		protected override void _OnDestroy()
		{
			// Unsubscribing has to come before the fields are cleared, because it only detaches
			// from non-null references.
			_UnsubscribeStatEvents();
			_leftStat = null;
			_rightStat = null;
			base._OnDestroy();
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();
			_RespawnContent();
		}
        
        public void Init(Battle.TeamStatistic leftStatistic, Battle.TeamStatistic rightStatistic)
        {
            // Detaches from any previous statistics first, so a repeated Init leaves no handlers
            // on them. Init does not rebuild the content itself.
            _UnsubscribeStatEvents();
			_leftStat = leftStatistic;
			_rightStat = rightStatistic;
			_SubscribeStatEvents();
		}	
	}
}
