/*
 * HUD button with a badge counting achievements whose reward can be claimed; each data update
 * recounts them and hides the badge when the count is zero.
 */
using UnityEngine;
using Common;
using Logic;

namespace Gui.Hud
{
	[TypeName("AchievementsButton")]
	public sealed class AchievementsButtonWidget : ButtonWidget
	{
		[BindWidget("achievements_count")]
		Widget _achievementsCountWidget = null;
		
		[BindWidget("achievements_count_label")]
		TextWidget _achievementsCountLabel = null;
		
		public AchievementsButtonWidget() : base()
		{}
		
		public void UpdateClaimRewardCount()
		{
			int totalCount = 0;
			// Null achievement data counts as zero, so the badge hides and the label reads "0".
			if (GameData.achivements != null)
			{
				foreach (var achievement in GameData.achivements)
				{
					if (achievement.canClaimReward())
						totalCount++;
				}
			}
			
			_achievementsCountWidget.Visible = totalCount > 0;
			_achievementsCountLabel.Text = totalCount.ToString();
		}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Hud/AchievementsButtonWidget");
		}
		
		public override void OnUpdateData()
		{
			base.OnUpdateData();
			UpdateClaimRewardCount();
		}
	}
}
