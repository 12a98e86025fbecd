/*
 * HUD bar for the own hero's fight count, hidden for other heroes. It shows fights over the
 * maximum with a progress fill, or a countdown to the next restore when none are left. A separate
 * label with the relax time is refreshed on each server time tick.
 */
using System;
using UnityEngine;
using Common;
using Logic;

namespace Gui.Hud
{
	[TypeName("FightsBar")]
	public sealed class FightsBarWidget : FlyBarWithTimerWidget
	{
		[BindWidget("cooldown_label")]
		TextWidget _cooldownLabel = null;
		
		public FightsBarWidget() : base()
		{
			WantTouches = true;
			ConsumeTouches = true;
		}
		
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("Hud/FightsBar"+Hint+"Widget");
		}
		
		void _UpdateCooldownLabel(DateTime serverTime)
		{
			if (_cooldownLabel == null)
				return;
			
			_cooldownLabel.Visible = false;
			if (!_IsSelfHero())
				return;
			
			HeroData heroData = _HeroData();
			int timeSec = heroData.getRelaxTimeSec(serverTime);
			
			// The label shows only above one second: 1 hides it, and 5 shows "5".
			_cooldownLabel.Visible = timeSec > 1;
			if (_cooldownLabel.Visible)
				_cooldownLabel.Text = timeSec.ToString();
		}
		
		protected override void _HandleActionButtonPress(ButtonWidget actionButton)
		{
			base._HandleActionButtonPress(actionButton);
			Widget.Spawn<LicenseShopForm>();
		}
		
		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			// Paired with the unsubscribe in _OnDestroy, so a destroyed bar stops receiving ticks.
			LogicSession.serverTimeEvent += _UpdateCooldownLabel;
		}
		
		protected override void _OnDestroy()
		{
			LogicSession.serverTimeEvent -= _UpdateCooldownLabel;
			
			base._OnDestroy();
		}
		
		protected override void _HandleHintAreaTap(TouchAreaWidget hintArea)
		{
			base._HandleHintAreaTap(hintArea);
			_ShowHint(hintArea);
		}
		
		protected override void _ShowHint(TouchAreaWidget hintArea)
		{
			base._ShowHint(hintArea);
			if (_IsSelfHero())
				HintHelper._fightsHintForm(hintArea, _actionButton);
		}
		
		protected override void _HandleStoredHeroDataUpdate()
		{
			base._HandleStoredHeroDataUpdate();
			
			if (_IsSelfHero())
			{
				StoredHeroData changes = GameData.storedHeroData.getChanges((int)StoredHeroDataId.FIGHTS);
				if (changes.fights != 0)
				{
					_ShowChangeAnim(changes.fights);
				}
			}
		}
		
		protected override void _UpdateText()
		{
			_useTimerColor = false;
			if (_IsSelfHero())
			{
				Visible = true;
				if (GameData.storedHeroData.fights > 0)
				{
					_SetValueLabel(GameData.storedHeroData.fights.ToString() + "/" + _heroData.ftmx.ToString());
					
					// For example, 3 fights of 10 fills 0.3; the float casts keep integer division
					// from giving 0.
					_SetValueProgress((float)GameData.storedHeroData.fights / (float)_heroData.ftmx);
				}
				else
				{
					// With no fights left, the label counts down to restoreFightsTime plus
					// restoreFightsPeriod, scaled by 1000 and less serverTimeU, and the timer
					// color is used.
					double time = (GameData.notificationData.restoreFightsTime + GameData.notificationData.restoreFightsPeriod) * 1000 - GameCore.LogicSession.serverTimeU;
					_SetValueLabel(_createTimeTextForLeftPanel(time));
					
					_SetValueProgress(0f);
					
					_useTimerColor = true;
				}
			}
			else
			{
				Visible = false;
		}
			// Runs after _useTimerColor is set, so the color matches the branch taken.
			colorizeLabel();
		}
	}
}
