/*
 * Left-panel button shown while the hero has a fights discount; pressing it opens the license
 * shop, and holding the hint area shows the discount hint.
 */
using UnityEngine;
using Common;
using Logic;

namespace Gui.Hud
{
	[TypeName("DiscountButton")]
	public class DiscountLicenseButtonWidget : LeftPartBonusButton
	{
		public DiscountLicenseButtonWidget() : base()
		{}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Hud/DiscountLicenseButtonWidget");
		}
		
		protected override bool _visibilityCheck()
		{
			return GameData.hero.fightsDiscountActive;
		}
		
		protected override void _HandleActionButtonPress(ButtonWidget actionButton)
		{
			base._HandleActionButtonPress(actionButton);
			Widget.Spawn<LicenseShopForm>();
		}
		
		protected override void _HandleHintAreaHold(TouchAreaWidget hintArea)
		{
			base._HandleHintAreaHold(hintArea);
			_ShowHint(hintArea);
		}
		
		protected override void _ShowHint(TouchAreaWidget hintArea)
		{
			base._ShowHint(hintArea);
			if (_IsSelfHero())
			{
				CommonHintForm hintForm = HintHelper.createHintForm(hintArea, _actionButton);
				hintForm.SetWidthLimit(500);
				hintForm.addText(TextManager.Singleton.GetText("HINT_FIGHT_SHOPT_DISCOUNT"), Graphics.HorzAlign.Center, Color.black, 12);
			}
		}
		
		protected override void _UpdateText()
		{
			if (!Visible)
				return;
			
			// Visibility uses hero.fightsDiscountActive but the timer uses
			// notificationData.fightDiscountActive, so a visible button can have an empty label.
			// The end time hero.wwtm is scaled by 1000 before serverTimeU is subtracted.
			if (GameData.notificationData.fightDiscountActive)
			{
				double expirationTime = GameData.hero.wwtm * 1000 - GameCore.LogicSession.serverTimeU;
				_valueLabel.Text = _createTimeTextForLeftPanel(expirationTime);
			}
			else
				_valueLabel.Text = string.Empty;
		}
	}
}
